// The start's input commands, one a line: wait, touch, release, doubletap, click, key, fluid, turn, scroll, background,
// foreground, screen, quit. Frames run at 1/60 s; while a finger is down every frame raises a touch-down at its
// position. Besides the game's events the run prints when the emitters start or stop, when the button wind blows and
// when the Ketchapp square changes state.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Classes.Impl.Fluid;
using Classes.Impl.Levels;
using Classes.Core.External.Ads.Impl.Ketchapp;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.UI;
using HedgehogTeam.EasyTouch;
using UnityEngine;
using UnityEngine.Host;
using UnityEngine.SceneManagement;

namespace Example
{
    public class Commands
    {
        const float FrameTime = 1f / 60f;
        static readonly Vector2 ScreenCentre = new Vector2(540f, 960f);

        bool isFingerDown;
        Vector2 finger;
        int emittingEmitters;
        bool isWindBlowing;
        string squareState = "hidden";

        /// <summary>
        /// Echoes and runs one line (blank lines and # comments are skipped); false once the line is quit.
        /// </summary>
        public bool Execute(string line)
        {
            string[] words = line.Split((char[]) null, StringSplitOptions.RemoveEmptyEntries);

            if (words.Length == 0 || words[0].StartsWith("#")) return true;

            Console.WriteLine("> " + string.Join(" ", words));

            try
            {
                switch (words[0])
                {
                    case "wait": Run(Number(words, 1)); break;
                    case "touch": Touch(new Vector2(Number(words, 1), Number(words, 2))); break;
                    case "release": Release(); break;
                    case "doubletap": EasyTouch.RaiseDoubleTap(ScreenCentre); Frame(); break;
                    case "click": Click(Word(words, 1), words.Length > 2 ? words[2] : null); break;
                    case "key": Key(Word(words, 1), Number(words, 2)); break;
                    case "fluid": Fluid(Word(words, 1), words.Length > 2 ? (int) Number(words, 2) : 10); break;
                    case "turn": Turn(Word(words, 1), Number(words, 2)); break;
                    case "scroll": Scroll(Number(words, 1)); break;
                    case "background": Engine.SetApplicationPaused(true); break;
                    case "foreground": Engine.SetApplicationPaused(false); break;
                    case "screen": ShowScreen(); break;
                    case "quit": return false;
                    default: Error("unknown command '" + words[0] + "'"); break;
                }
            }
            catch (FormatException e)
            {
                Error(e.Message);
            }

            return true;
        }

        void Frame()
        {
            if (isFingerDown) EasyTouch.RaiseTouchDown(finger);

            Engine.Step(FrameTime);
            PrintFluidChanges();
            PrintSquareChanges();
        }

        void Run(float seconds)
        {
            for (int frames = (int) Math.Round(seconds / FrameTime); frames > 0; frames--) Frame();
        }

        void PrintFluidChanges()
        {
            FluidController fluid = FluidController.Instance;
            int emitting = fluid.CurrentEmitters.Count(e => e.ObiEmitter.enabled && e.ObiEmitter.speed > 0f);

            // A level going away takes its emitters with it: that is no stop.
            if (emitting != emittingEmitters && (emitting > 0 || fluid.CurrentEmitters.Count > 0))
            {
                Console.WriteLine(emitting > 0
                                      ? "[fluid] emitting from " + emitting + " emitter(s)"
                                      : "[fluid] emitters stopped, " + fluid.CurrentEmitters.Sum(e => e.ObiEmitter.ActiveParticles) + " particles emitted");
            }

            emittingEmitters = emitting;

            if (fluid.IsWindActive != isWindBlowing)
            {
                isWindBlowing = fluid.IsWindActive;
                // The zone's direction in the world (an upside-down level turns it the other way).
                Console.WriteLine(isWindBlowing ? "[wind] blowing " + (fluid.FluidWind.transform.eulerAngles.y > 180f ? "left" : "right") : "[wind] stopped");
            }
        }

        void PrintSquareChanges()
        {
            KetchappAdsController ketchapp = KetchappAdsController.Instance;
            string state = ketchapp.IsSquareAdShowed ? "shown" : ketchapp.IsSquareAdLoaded ? "loaded" : ketchapp.IsSquareAdLoading ? "requested" : "hidden";

            if (state != squareState) Console.WriteLine("[ads] square " + state);

            squareState = state;
        }

        // The first touch puts the finger down (touch start); a touch while it is down moves it. A frame runs.
        void Touch(Vector2 position)
        {
            if (!isFingerDown) EasyTouch.RaiseTouchStart(position);

            isFingerDown = true;
            finger = position;
            Frame();
        }

        void Release()
        {
            if (!isFingerDown)
            {
                Error("no finger is down");
                return;
            }

            isFingerDown = false;
            EasyTouch.RaiseTouchUp(finger);
            Frame();
        }

        // A UI button: the public parameterless method of the first active, enabled script (hierarchy order) that has
        // it; "Owner.Method" picks the script by its type or its object's name. With an argument, a method of one string
        // parameter is called with it, as a native SDK's UnitySendMessage does. A frame runs.
        void Click(string handler, string argument)
        {
            Type[] parameters = argument == null ? Type.EmptyTypes : new[] { typeof(string) };
            int dot = handler.LastIndexOf('.');
            string owner = dot < 0 ? null : handler.Substring(0, dot);
            string name = handler.Substring(dot + 1);

            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>())
                {
                    MethodInfo method = script.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance, null, parameters, null);

                    if (!script.enabled || method == null || !method.DeclaringType.IsSubclassOf(typeof(MonoBehaviour))) continue;

                    if (owner != null && script.GetType().Name != owner && script.name != owner) continue;

                    try
                    {
                        method.Invoke(script, argument == null ? null : new object[] { argument });
                    }
                    catch (TargetInvocationException e)
                    {
                        Debug.LogException(e.InnerException);
                    }

                    Frame();
                    return;
                }
            }

            Error("no active script has " + handler);
        }

        // Holds A or D (the fake gyroscope turns) for that long, then prints the gyroscope wind.
        void Key(string name, float seconds)
        {
            KeyCode key = name.ToUpperInvariant() == "A" ? KeyCode.A : name.ToUpperInvariant() == "D" ? KeyCode.D : throw new FormatException("key takes A or D");

            Engine.SetKey(key, true);
            Run(seconds);
            Engine.SetKey(key, false);

            FluidController fluid = FluidController.Instance;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture,
                                            fluid.GyroscopeWind.enabled ? "[wind] gyroscope at {0:0.0}, wind intensity {1:0.00}" : "[wind] gyroscope at {0:0.0}, no gyroscope wind",
                                            fluid.FakeFluidWindGyroscopeRotation, fluid.GyroscopeWind.intensity));
        }

        // The first active object of that name in the current level; null, with an error, if there is none.
        static Transform LevelObject(string name)
        {
            Level level = LevelsController.Instance.CurrentLevel;
            Transform target = level == null ? null : level.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name);

            if (target == null) Error("no active object '" + name + "' in the current level");

            return target;
        }

        // The physics stand-in: up to count live particles reach the collider of the first active object of that name
        // in the current level (an item's UnityCollider, else the object's own collider). A frame runs.
        void Fluid(string name, int count)
        {
            Transform target = LevelObject(name);

            if (target == null) return;

            var item = target.GetComponent<LevelCollideableItem>();
            Collider2D collider = item != null && item.UnityCollider != null ? item.UnityCollider : target.GetComponent<Collider2D>();

            if (collider == null)
            {
                Error(name + " has no collider");
                return;
            }

            Console.WriteLine("[fluid] " + FluidController.Instance.Solver.HandContacts(collider, count) + " particles reach " + name);
            Frame();
        }

        // The physics stand-in for a hand on a wheel: turns the object about z, a frame for each 90 degrees at most, then
        // prints where the target of the valve it drives stands on its axis.
        void Turn(string name, float degrees)
        {
            Transform wheel = LevelObject(name);

            if (wheel == null) return;

            for (int steps = Math.Max(1, (int) Math.Ceiling(Math.Abs(degrees) / 90f)), step = 0; step < steps; step++)
            {
                wheel.Rotate(0f, 0f, degrees / steps);
                Frame();
            }

            var valve = wheel.GetComponentInParent<Valve>();

            if (valve == null || valve.RotationSource != wheel.gameObject) return;

            Vector3 target = valve.MovementTarget.transform.localPosition;
            Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[valve] {0} at {1:0.00}", valve.MovementTarget.name, valve.UseYAxis ? target.y : target.x));
        }

        // Drags the level scrollbar to the value (1 the top, 0 the bottom) while it is shown; a frame runs.
        void Scroll(float value)
        {
            UILevelScrollbar scrollbar = UILevelScrollbar.Instance;

            if (!scrollbar.UIScrollbar.interactable)
            {
                Error("the level scrollbar is hidden");
                return;
            }

            scrollbar.UIScrollbar.value = value;
            Frame();
        }

        // Each visible text with the last two parts of its hierarchy path; lines of one text joined by " | ".
        static void ShowScreen()
        {
            foreach (var text in Engine.VisibleTexts())
            {
                string[] path = text.Key.Split('/');
                string where = string.Join("/", path.Skip(Math.Max(0, path.Length - 2)));
                Console.WriteLine("[screen] " + where + ": " + string.Join(" | ", text.Value.Trim().Split('\n')));
            }
        }

        static string Word(string[] words, int index)
        {
            if (index >= words.Length) throw new FormatException(words[0] + ": missing argument");

            return words[index];
        }

        static float Number(string[] words, int index)
        {
            if (!float.TryParse(Word(words, index), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                throw new FormatException(words[0] + ": '" + words[index] + "' is not a number");

            return value;
        }

        static void Error(string message)
        {
            Console.WriteLine("error: " + message);
        }
    }
}
