// Stand-in for the Unity engine's player loop, scene loading and message sending, with the two
// calls the host program uses: Step runs one frame, Render writes the active scene as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.AI;

namespace UnityEngine {
    public static class Engine {
        internal const string DONT_DESTROY = "DontDestroyOnLoad";

        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Object> toDestroy = new List<Object>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        private static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        private static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        private static string sceneToLoad;

        public static string ActiveSceneName { get; private set; } = "";
        public static int FrameCount { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// Destroys everything, the kept objects too, and forgets the scenes and prefabs.
        public static void Reset() {
            foreach (GameObject go in objects.Concat(prefabs.Values).ToArray()) {
                DestroyNow(go);
            }
            objects.Clear();
            toDestroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            prefabs.Clear();
            touching.Clear();
            LeanTween.tweens.Clear();
            Input.Clear();
            sceneToLoad = null;
            ActiveSceneName = "";
            FrameCount = 0;
            QuitRequested = false;
        }

        public static void RegisterScene(string name, Action build) {
            scenes[name] = build;
        }

        /// A prefab gets no messages and no physics; Resources.Load hands it to Instantiate.
        public static void RegisterPrefab(string name, GameObject prefab) {
            foreach (GameObject go in prefab.SelfAndDescendants()) {
                go.isPrefab = true;
                objects.Remove(go);
            }
            prefabs[name] = prefab;
        }

        internal static GameObject LoadPrefab(string name) {
            return prefabs.TryGetValue(name, out GameObject prefab) ? prefab : null;
        }

        internal static void Register(GameObject go) {
            objects.Add(go);
        }

        internal static IEnumerable<T> Live<T>() where T : Component {
            return objects.Where(go => !go.destroyed && go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<T>())
                .Where(c => !c.destroyed && (!(c is Behaviour b) || b.enabled))
                .ToArray();
        }

        /// Loads the scene right away; a script's LoadScene waits for the end of the frame.
        public static void LoadScene(string name) {
            if (!scenes.TryGetValue(name, out Action build)) {
                throw new ArgumentException("Scene '" + name + "' is not registered");
            }
            foreach (GameObject go in objects.Where(o => o.Root().scene != DONT_DESTROY).ToArray()) {
                DestroyNow(go);
            }
            ActiveSceneName = name;
            build();
        }

        internal static void RequestScene(string name) {
            sceneToLoad = name;
        }

        /// Runs one frame: Start, FixedUpdate, the trigger messages, Update, agents, coroutines,
        /// tweens, then the destroys and the scene load that were asked for.
        public static void Step() {
            foreach (MonoBehaviour behaviour in Live<MonoBehaviour>()) {
                if (!behaviour.started && IsLive(behaviour)) {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            // Here FixedUpdate is sent exactly once per frame, whereas Unity runs it on its fixed
            // timestep, zero or several times in a frame.
            SendToStarted(Live<MonoBehaviour>(), "FixedUpdate");
            Triggers();
            SendToStarted(Live<MonoBehaviour>(), "Update");
            foreach (NavMeshAgent agent in Live<NavMeshAgent>()) {
                agent.Move(Time.deltaTime);
            }
            RunCoroutines();
            LeanTween.Advance(Time.deltaTime);
            Input.EndFrame();
            foreach (Object obj in toDestroy.ToArray()) {
                DestroyNow(obj);
            }
            toDestroy.Clear();
            FrameCount++;
            Time.time += Time.deltaTime;
            if (sceneToLoad != null) {
                string name = sceneToLoad;
                sceneToLoad = null;
                LoadScene(name);
            }
        }

        private static bool IsLive(Behaviour behaviour) {
            return !behaviour.destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// Sends to those that have started and are still live when their turn comes.
        private static void SendToStarted(IEnumerable<MonoBehaviour> behaviours, string message, params object[] args) {
            foreach (MonoBehaviour behaviour in behaviours.ToArray()) {
                if (behaviour.started && IsLive(behaviour)) {
                    Send(behaviour, message, args);
                }
            }
        }

        /// Calls the message method by name, private ones too; an exception is written out and the
        /// frame goes on, as in the editor's console.
        internal static void Send(MonoBehaviour behaviour, string message, params object[] args) {
            MethodInfo method = FindMessage(behaviour.GetType(), message, args.Length);
            if (method == null) {
                return;
            }
            try {
                method.Invoke(behaviour, args);
            } catch (TargetInvocationException e) {
                Exception inner = e.InnerException;
                Console.WriteLine(inner.GetType().Name + ": " + inner.Message);
            }
        }

        private static MethodInfo FindMessage(Type type, string message, int argCount) {
            if (messages.TryGetValue((type, message), out MethodInfo found)) {
                return found;
            }
            for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
            }
            messages[(type, message)] = found;
            return found;
        }

        private static void Triggers() {
            Collider[] colliders = Live<Collider>().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Length; i++) {
                for (int j = i + 1; j < colliders.Length; j++) {
                    Collider a = colliders[i], b = colliders[j];
                    // Here a pair only needs one trigger collider, whereas Unity also requires a
                    // Rigidbody on one of the two objects before it sends trigger messages.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && a.Overlaps(b)) {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider a, Collider b) in now) {
                string message = touching.Contains((a, b)) ? "OnTriggerStay" : "OnTriggerEnter";
                SendTrigger(a, b, message);
            }
            foreach ((Collider a, Collider b) in touching.Where(pair => !now.Contains(pair))) {
                if (IsLive(a) && IsLive(b)) {
                    SendTrigger(a, b, "OnTriggerExit");
                }
            }
            touching = now;
        }

        private static void SendTrigger(Collider a, Collider b, string message) {
            // Here trigger messages reach only enabled, started behaviours, whereas Unity sends
            // them to disabled MonoBehaviours too.
            SendToStarted(a.gameObject.components.OfType<MonoBehaviour>(), message, b);
            SendToStarted(b.gameObject.components.OfType<MonoBehaviour>(), message, a);
        }

        /// Runs the routine up to its first yield at once, as Unity does.
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
            var coroutine = new Coroutine { owner = owner, routine = routine, startFrame = FrameCount };
            if (Advance(coroutine)) {
                coroutines.Add(coroutine);
            }
            return coroutine;
        }

        private static bool Advance(Coroutine coroutine) {
            if (!coroutine.routine.MoveNext()) {
                return false;
            }
            // Any value other than WaitForSeconds resumes on the next frame here, including a
            // yielded coroutine, which Unity waits on until that coroutine finishes.
            coroutine.wait = coroutine.routine.Current is WaitForSeconds wait ? wait.seconds : 0;
            return true;
        }

        /// A coroutine ends with its object.
        private static void RunCoroutines() {
            foreach (Coroutine coroutine in coroutines.ToArray()) {
                GameObject go = coroutine.owner.gameObject;
                if (coroutine.owner.destroyed || !go.activeInHierarchy) {
                    coroutines.Remove(coroutine);
                    continue;
                }
                if (coroutine.startFrame == FrameCount) {
                    continue;
                }
                coroutine.wait -= Time.deltaTime;
                if (coroutine.wait > 0.0001f) {
                    continue;
                }
                if (!Advance(coroutine)) {
                    coroutines.Remove(coroutine);
                }
            }
        }

        internal static void MarkForDestroy(Object obj) {
            if (!ReferenceEquals(obj, null) && !toDestroy.Contains(obj)) {
                toDestroy.Add(obj);
            }
        }

        private static void DestroyNow(Object obj) {
            if (obj is GameObject go) {
                foreach (GameObject part in go.SelfAndDescendants().ToArray()) {
                    part.destroyed = true;
                    part.components.ForEach(c => c.destroyed = true);
                    objects.Remove(part);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
            } else if (obj is Component component && !(obj is Transform)) {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            } else {
                obj.destroyed = true;
            }
        }

        private static IEnumerable<FieldInfo> Fields(Type type) {
            for (Type t = type; t != typeof(Component) && t != typeof(Object); t = t.BaseType) {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Every instance field not marked NonSerialized or readonly is copied here,
                    // private ones included, whereas Unity's Instantiate copies only serialized
                    // fields.
                    if (!field.IsNotSerialized && !field.IsInitOnly) {
                        yield return field;
                    }
                }
            }
        }

        internal static void CopyFields(Component from, Component to) {
            foreach (FieldInfo field in Fields(from.GetType())) {
                field.SetValue(to, field.GetValue(from));
            }
        }

        /// Points references into the original hierarchy at their clones.
        internal static void RemapFields(Component component, Dictionary<Object, Object> map) {
            foreach (FieldInfo field in Fields(component.GetType())) {
                if (field.GetValue(component) is Object value && map.TryGetValue(value, out Object clone)) {
                    field.SetValue(component, clone);
                }
            }
        }

        /// The stand-in renderer: each active object's name, position and its components' public
        /// fields.
        public static string Render() {
            var text = new StringBuilder("scene " + ActiveSceneName + ", frame " + FrameCount + "\n");
            foreach (GameObject go in objects.Where(o => o.activeInHierarchy)) {
                text.Append(go.name + " " + Format(go.transform.position) + "\n");
                foreach (Component component in go.components.Skip(1)) {
                    IEnumerable<string> fields = component.GetType()
                        .GetFields(BindingFlags.Instance | BindingFlags.Public)
                        .Where(f => f.DeclaringType.Namespace != "UnityEngine" || f.DeclaringType == component.GetType())
                        .Select(f => f.Name + "=" + Format(f.GetValue(component)))
                        .Concat(component.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly)
                            .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                            .Select(p => p.Name + "=" + Format(p.GetValue(component))));
                    text.Append("  " + component.GetType().Name + " " + string.Join(" ", fields) + "\n");
                }
            }
            return text.ToString();
        }

        private static string Format(object value) {
            switch (value) {
                case null:
                    return "null";
                case float f:
                    return f.ToString("0.##", CultureInfo.InvariantCulture);
                case Vector3 v:
                    return "(" + Format(v.x) + ", " + Format(v.y) + ", " + Format(v.z) + ")";
                case Object o:
                    return o == null ? "null" : o.name;
                case string s:
                    return "\"" + s.Replace("\n", "\\n") + "\"";
                case IEnumerable list:
                    return "[" + string.Join(", ", list.Cast<object>().Select(Format)) + "]";
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }
    }
}
