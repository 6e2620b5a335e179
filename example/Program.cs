/*
 * Main sets up the scenes before reading any command, since Run steps and renders whatever scene
 * the Engine holds. Each line then goes to Run, which either changes input state, runs frames,
 * calls a method or prints the scene. Only the commands that press something or wait advance time.
 * "axis" and "mouse" just set values that later frames read. A malformed command prints the usage
 * line and the loop goes on.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace GGJ21.Example {
    /// <summary>
    /// The host: builds the scenes, loads "Menu", then turns typed lines into input and frames
    /// until quit, Application.Quit or the end of input.
    /// </summary>
    public static class Program {
        public static void Main() {
            Scenes.Setup();
            string line;
            // QuitRequested is checked before reading, so a quit asked for during the previous
            // command's frames ends the loop without reading another line.
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null) {
                if (line.Trim() == "quit") {
                    break;
                }
                Run(line);
            }
            Console.WriteLine("quit");
        }

        /// Carries out one typed command; what it prints goes to standard output.
        public static void Run(string line) {
            // A null separator splits on any whitespace, and RemoveEmptyEntries drops runs of
            // spaces, so a blank line gives no words.
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) {
                return;
            }
            try {
                switch (words[0]) {
                    case "wait":
                        // Seconds become whole frames at the current deltaTime: if it were 0.02,
                        // "wait 0.5" would run 25 frames. Anything under half a frame rounds to
                        // none.
                        int frames = (int)Math.Round(Number(words[1]) / Time.deltaTime);
                        for (int i = 0; i < frames && !Engine.QuitRequested; i++) {
                            Engine.Step();
                        }
                        break;
                    case "key":
                        // The name is matched ignoring case, so "key space" gives KeyCode.Space.
                        // An unknown name throws ArgumentException and prints the usage line.
                        Input.PressKey(Enum.Parse<KeyCode>(words[1], true));
                        Engine.Step();
                        break;
                    case "axis":
                        // No frame is run here; the axes stay set and are read by the frames of a
                        // later wait, key or click.
                        Input.SetAxis("Horizontal", Number(words[1]));
                        Input.SetAxis("Vertical", Number(words[2]));
                        break;
                    case "mouse":
                        Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                        break;
                    case "click":
                        Input.PressMouseButton(int.Parse(words[1]));
                        Engine.Step();
                        break;
                    case "call":
                        Call(words[1]);
                        break;
                    case "look":
                        Console.Write(Engine.Render());
                        break;
                    default:
                        Console.WriteLine("unknown command: " + words[0]);
                        break;
                }
            } catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) {
                Console.WriteLine("usage: wait S | key NAME | axis H V | mouse X Y | click B | call Type.Method | look | quit");
            }
        }

        private static float Number(string word) {
            // The invariant culture makes "0.5" parse the same whatever the machine's locale.
            return float.Parse(word, CultureInfo.InvariantCulture);
        }

        /// What a UI button or an animation event does: the public method without arguments of the
        /// first active component of that type.
        private static void Call(string target) {
            // A target without a dot makes parts[1] throw IndexOutOfRangeException, which Run's
            // filter turns into the usage line.
            string[] parts = target.Split('.');
            // The runtime type's short name is compared, not its namespace. Live yields only
            // components on active objects, and behaviours only when enabled.
            MonoBehaviour component = Engine.Live<MonoBehaviour>().FirstOrDefault(c => c.GetType().Name == parts[0]);
            // Type.EmptyTypes selects only an overload with no parameters.
            MethodInfo method = component?.GetType().GetMethod(parts[1], BindingFlags.Instance | BindingFlags.Public, Type.EmptyTypes);
            if (method == null) {
                Console.WriteLine("nothing to call: " + target);
                return;
            }
            try {
                method.Invoke(component, null);
            } catch (TargetInvocationException e) {
                Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
            }
        }
    }
}
