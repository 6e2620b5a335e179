// Stand-in for the Unity engine's object model (Object, GameObject, Component, Transform,
// Behaviour, MonoBehaviour, ScriptableObject): no picture, no sound, only what the scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    public class Object {
        private string objectName;

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        [NonSerialized] internal bool destroyed;

        /// A destroyed object compares equal to null, as the singletons' checks need.
        public static bool operator ==(Object a, Object b) {
            bool aNull = ReferenceEquals(a, null) || a.destroyed;
            bool bNull = ReferenceEquals(b, null) || b.destroyed;
            if (aNull || bNull) {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return o != null;
        }

        public override bool Equals(object other) {
            return other is Object o ? this == o : base.Equals(other);
        }

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        public override string ToString() {
            // Gives the bare name; Unity's Object.ToString adds the type in parentheses after it.
            return name;
        }

        /// Takes effect at the end of the frame, children included.
        public static void Destroy(Object obj) {
            Engine.MarkForDestroy(obj);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            go.Root().scene = Engine.DONT_DESTROY;
        }

        /// Clones a GameObject with its children and its components' field values into the active
        /// scene, then wakes it.
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = GameObject.Clone(source, null, map);
            copy.name = source.name + "(Clone)";
            foreach (Object clone in map.Values) {
                if (clone is Component component) {
                    Engine.RemapFields(component, map);
                }
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return map[original];
        }
    }

    public class GameObject : Object {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal string scene;
        [NonSerialized] internal bool isPrefab;
        private bool active = true;

        public string tag = "Untagged";

        public GameObject(string name) {
            this.name = name;
            scene = Engine.ActiveSceneName;
            AddComponent<Transform>();
            Engine.Register(this);
        }

        public Transform transform {
            get { return (Transform)components[0]; }
        }

        public GameObject gameObject {
            get { return this; }
        }

        public bool activeSelf {
            get { return active; }
        }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        /// Activating wakes the components that have not been woken yet, as a loaded scene does.
        public void SetActive(bool value) {
            // Only Awake is sent here: activating or deactivating sends no OnEnable or OnDisable,
            // as Unity would.
            active = value;
            Wake();
        }

        public bool CompareTag(string tag) {
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type) {
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            Wake();
            return component;
        }

        public T GetComponent<T>() {
            return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>(false).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        private void Collect<T>(List<T> found, bool includeInactive) {
            if (!includeInactive && !activeInHierarchy) {
                return;
            }
            found.AddRange(components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in transform.children) {
                child.gameObject.Collect(found, includeInactive);
            }
        }

        internal GameObject Root() {
            return transform.parent == null ? this : transform.parent.gameObject.Root();
        }

        internal IEnumerable<GameObject> SelfAndDescendants() {
            yield return this;
            foreach (Transform child in transform.children.ToArray()) {
                foreach (GameObject go in child.gameObject.SelfAndDescendants()) {
                    yield return go;
                }
            }
        }

        /// Calls Awake once on each MonoBehaviour whose object is active in the hierarchy.
        internal void Wake() {
            if (isPrefab || destroyed || !activeInHierarchy) {
                return;
            }
            foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToArray()) {
                if (!behaviour.awoken) {
                    behaviour.awoken = true;
                    Engine.Send(behaviour, "Awake");
                }
            }
            foreach (Transform child in transform.children.ToArray()) {
                child.gameObject.Wake();
            }
        }

        internal static GameObject Clone(GameObject source, Transform parent, Dictionary<Object, Object> map) {
            var copy = new GameObject(source.name);
            copy.active = false;
            copy.tag = source.tag;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.SetParent(parent);
            // Only local position and scale are copied, so each cloned object's rotation starts at
            // identity until Instantiate sets the root's; Unity keeps each child's rotation.
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Skip(1)) {
                Component clone = copy.AddComponent(component.GetType());
                Engine.CopyFields(component, clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.children) {
                Clone(child.gameObject, copy.transform, map);
            }
            copy.active = source.active;
            return copy;
        }
    }

    public class Component : Object {
        [NonSerialized] internal GameObject owner;

        public GameObject gameObject {
            get { return owner; }
            internal set { owner = value; }
        }

        public Transform transform {
            get { return gameObject.transform; }
        }

        public override string name {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public string tag {
            get { return gameObject.tag; }
        }

        public bool CompareTag(string tag) {
            return gameObject.CompareTag(tag);
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    /// Positions are kept local to the parent; rotation and scale are not inherited.
    public class Transform : Component {
        [NonSerialized] internal Transform parentTransform;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent {
            get { return parentTransform; }
        }

        public Vector3 position {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
        }

        public Vector3 forward {
            get { return rotation * Vector3.forward; }
        }

        /// Keeps the world position, as Unity does by default.
        public void SetParent(Transform parent) {
            Vector3 world = position;
            parentTransform?.children.Remove(this);
            parentTransform = parent;
            parent?.children.Add(this);
            position = world;
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field here: changing it sends no OnEnable or OnDisable, unlike Unity's property.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            return Engine.StartCoroutine(this, routine);
        }
    }

    public class ScriptableObject : Object {
        /// <summary>
        /// Sets the name to the type's name and sends no Awake or OnEnable; Unity leaves the name
        /// empty and does send both.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject, new() {
            return new T { name = typeof(T).Name };
        }
    }

    public class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wait;
        internal int startFrame;
    }

    public class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }
}
