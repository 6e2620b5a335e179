// Stand-in for the Unity engine's scene manager, resources, application, log, events and script
// attributes, with only the members the scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public static class Resources {
        /// The prefab the host registered under that name, or null.
        public static Object Load(string path) {
            return Engine.LoadPrefab(path);
        }
    }

    public static class Application {
        /// The host learns of it through Engine.QuitRequested.
        public static void Quit() {
            Engine.QuitRequested = true;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args) {
            Console.WriteLine(format, args);
        }

        public static void LogWarning(object message) {
            Console.WriteLine("Warning: " + message);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute {
        public RangeAttribute(float min, float max) {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute {
        public string fileName;
        public string menuName;
        public int order;
    }
}

namespace UnityEngine.SceneManagement {
    public struct Scene {
        public string name;
    }

    public static class SceneManager {
        /// Takes effect at the end of the frame: every object not kept by DontDestroyOnLoad goes,
        /// and the host builds the named scene.
        public static void LoadScene(string sceneName) {
            Engine.RequestScene(sceneName);
        }

        public static Scene GetActiveScene() {
            return new Scene { name = Engine.ActiveSceneName };
        }
    }
}

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public class UnityEvent {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) {
            listeners.Add(call);
        }

        public void Invoke() {
            foreach (UnityAction call in listeners.ToArray()) {
                call();
            }
        }
    }
}
