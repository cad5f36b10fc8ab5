// The start: does the host's part that Unity plays for the game. It sets up the engine stand-in, builds the scene
// (SceneBuilder) and plays it from input commands (Commands), printing the game's events as "[event] Name payload".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Classes.Core;
using Classes.Impl.Customization;
using Classes.Impl.Levels;
using Classes.Impl.Levels.Chunks;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using Classes.Impl.Levels.UI;
using Classes.Impl.Missions;
using Classes.Impl.VirtualCurrency;
using UnityEngine.Host;

namespace Example
{
    public static class Program
    {
        const string Usage = "usage: Example [--save DIR] [--single-chunk N] [--chunk-sequence A,B,...] [--god-mode] [--no-gyroscope] < commands";

        // Played without input: the start of the first level.
        const string DefaultInput = "wait 1.5\nscreen\nwait 10.5\nscreen\n";

        public static int Main(string[] args)
        {
            return Run(args, Console.IsInputRedirected ? Console.In : null);
        }

        /// <summary>
        /// Reads the options, builds a fresh scene and plays the commands of input (or the default ones when it is
        /// null or empty), writing to Console.Out. 0 when done, 2 for bad options. Once a process: the game's static
        /// listeners (GameMessenger, missions) outlive Engine.Reset, so a second run in the same process hears the first.
        /// </summary>
        public static int Run(string[] args, TextReader input)
        {
            var options = new SceneOptions();
            string saveFolder = Path.Combine(Path.GetTempPath(), "fluid-puzzle-start");
            bool hasGyroscope = true;

            for (int i = 0; i < args.Length; i++)
            {
                string option = args[i];

                if (option == "--god-mode")
                {
                    options.GodMode = true;
                    continue;
                }

                if (option == "--no-gyroscope")
                {
                    hasGyroscope = false;
                    continue;
                }

                string value = ++i < args.Length ? args[i] : null;
                List<int> chunks = ChunkIndexes(value);

                if (option == "--save" && value != null)
                    saveFolder = value;
                else if (option == "--single-chunk" && chunks?.Count == 1)
                    options.SingleChunk = chunks[0];
                else if (option == "--chunk-sequence" && chunks != null)
                    options.ChunkSequence = chunks;
                else
                {
                    Console.WriteLine("error: bad option " + option + " " + value);
                    Console.WriteLine(Usage);
                    return 2;
                }
            }

            Engine.Reset();
            Engine.PersistentDataPath = saveFolder;
            Engine.GyroscopeSupported = hasGyroscope;

            // Listening before the scene wakes, so each event prints before what the game does about it.
            using (new EventPrinter())
            {
                SceneBuilder.Build(options);

                string text = input?.ReadToEnd();
                var commands = new Commands();

                foreach (string line in (string.IsNullOrWhiteSpace(text) ? DefaultInput : text).Split('\n'))
                {
                    if (!commands.Execute(line)) break;
                }
            }

            return 0;
        }

        // "A,B,..." of chunk prefab indexes, or null when one is not.
        static List<int> ChunkIndexes(string value)
        {
            List<int> indexes = (value ?? "").Split(',')
                                             .Select(part => int.TryParse(part, NumberStyles.None, CultureInfo.InvariantCulture, out int index) && index < SceneBuilder.ChunkCount ? index : -1)
                                             .ToList();

            return indexes.Contains(-1) ? null : indexes;
        }

        // Prints the GameMessenger events a player would notice, with a short payload, while it lives.
        sealed class EventPrinter : IDisposable
        {
            readonly List<Action> removals = new List<Action>();

            public EventPrinter()
            {
                On(LevelsController.LevelLoadingStartedEN);
                On<bool>(Level.LevelStartedEN, preview => DescribeLevel(Level.Current.Metadata) + (preview ? ", preview" : ""));
                On(Level.LevelPreviewStartedEN);
                On(Level.LevelPreviewFinishedEN);
                On(Level.LevelActivatedEN);
                On(Level.LevelBecameUpsideDownEN);
                On<Chunk>(Chunk.ChunkXFlippedEN, chunk => chunk.name);
                On(LevelsController.LevelCompletedEN);
                On(LevelsController.LevelFailedEN);
                On(LevelsController.PreviousLevelDeactivatedEN);
                On(LevelsController.CurrentLevelResumedEN);
                On<InputTube>(InputTube.FilledEN, tube => tube.name);
                On<EndTube>(EndTube.EndTubeFilledEN, tube => tube.name);
                On<Gem>(Gem.CollectedEN, gem => gem.name);
                On<Explosive>(Explosive.ExplodedEN, bomb => bomb.name + " (" + bomb.Type + ")");
                On<Gate>(Gate.GateOpenedEN, gate => gate.name);
                On(MissionsController.CurrentMissionStartedEN, () => MissionsController.Instance.CurrentMission.ToString());
                On(MissionsController.CurrentMissionFinishedEN);
                On<CustomizationItemBase>(CustomizationController.ItemAppliedEN, item => item.name);
                On(VirtualCurrencyController.AmountChangedEN, () => VirtualCurrencyController.Instance.Amount.ToString(CultureInfo.InvariantCulture));
                On(UILevelPopupController.ShowEN, DescribePopup);
                On(UILevelPopupController.HideEN);
            }

            static string DescribeLevel(LevelMetadata level)
            {
                string chunks = string.Join(" ", level.ChunksIndexes.Select(index => index.ToString(CultureInfo.InvariantCulture)));

                return "level " + level.Number + " (chunks " + chunks + (level.IsUpsideDown ? ", upside-down" : "") + (level.HasTutorial ? ", tutorial " + level.TutorialId : "") + ")";
            }

            static string DescribePopup()
            {
                UILevelPopupContent content = UILevelPopupController.Instance.CurrentActiveContent;

                return content is UILevelMenuPopup menu ? "Menu " + menu.CurrentContext : content?.Type.ToString();
            }

            void On(string name, Func<string> payload = null)
            {
                Action listener = () => Print(name, payload?.Invoke());
                GameMessenger.AddEventListener(name, listener);
                removals.Add(() => GameMessenger.RemoveEventListener(name, listener));
            }

            void On<T>(string name, Func<T, string> payload)
            {
                Action<T> listener = arg => Print(name, payload(arg));
                GameMessenger.AddEventListener(name, listener);
                removals.Add(() => GameMessenger.RemoveEventListener(name, listener));
            }

            static void Print(string name, string payload)
            {
                Console.WriteLine("[event] " + name + (string.IsNullOrEmpty(payload) ? "" : " " + payload));
            }

            public void Dispose()
            {
                removals.ForEach(remove => remove());
            }
        }
    }
}
