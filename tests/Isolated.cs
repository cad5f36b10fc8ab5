using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs a test body in fresh copies of the game's assemblies, so no static state (messenger listeners,
/// singletons, the stand-ins' clocks and objects, the database) passes from one test to another.
/// The body is a static method of the calling class; it runs with a fresh temporary persistentDataPath
/// (deleted afterwards) unless it sets UnityEngine.Host.Engine.PersistentDataPath itself.
/// </summary>
public static class Isolated
{
    static readonly string[] FreshAssemblies = { "Stubs", "Game", "Example", "Tests" };

    /// <summary>Isolated.Run(nameof(Body), args...) from a [Fact] calls static Body(args...) of the same class.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static void Run(string body, params object[] args)
    {
        Run(new StackFrame(1).GetMethod().DeclaringType, body, args);
    }

    public static void Run(Type type, string body, params object[] args)
    {
        string folder = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
        var context = new FreshContext();
        try
        {
            // DoNotWrapExceptions: an assertion failure shows as itself, not as a TargetInvocationException.
            Assembly tests = context.LoadFromAssemblyName(typeof(Isolated).Assembly.GetName());
            tests.GetType(nameof(Isolated)).GetMethod(nameof(Inside), BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, BindingFlags.DoNotWrapExceptions, null, new object[] { type.FullName, body, folder, args }, null);
        }
        finally
        {
            context.Unload();
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
        }
    }

    /// <summary>
    /// Plays the start (example/) in fresh assemblies on a fresh save folder: args as on its command line (a later
    /// --save wins), input its command lines. Returns what it printed.
    /// </summary>
    public static string Start(string input, params string[] args)
    {
        var output = new StringWriter();
        Run(typeof(Isolated), nameof(StartBody), input, args, output);
        return output.ToString();
    }

    static void StartBody(string input, string[] args, StringWriter output)
    {
        output.Write(JobScene.Printed(() => Example.Program.Run(new[] { "--save", UnityEngine.Host.Engine.PersistentDataPath }.Concat(args).ToArray(), new StringReader(input))));
    }

    // Runs inside the fresh context: the types named here are that context's copies.
    static void Inside(string typeName, string body, string folder, object[] args)
    {
        UnityEngine.Host.Engine.PersistentDataPath = folder;
        MethodInfo method = typeof(Isolated).Assembly.GetType(typeName)
            .GetMethod(body, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static) ?? throw new MissingMethodException(typeName, body);
        method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    sealed class FreshContext : AssemblyLoadContext
    {
        public FreshContext() : base("fresh game", true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            // Everything else (xunit, the framework) is shared with the default context.
            return Array.IndexOf(FreshAssemblies, name.Name) >= 0 && File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }
}
