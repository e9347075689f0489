// A stand-in for the Unity engine, not Unity's code: objects and components with their look-ups,
// active state, cloning and the life cycle, with only the members that this project calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// False for null and for destroyed objects.
        /// </summary>
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            return Instantiate(original, position, rotation, null);
        }

        /// <summary>
        /// Clones the original's object with its children and the public fields of their components
        /// (references into the cloned hierarchy point at the clone's own objects), places the clone
        /// and wakes it.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Clone(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Transform || !(pair.Key is Component))
                {
                    continue;
                }

                // Only public instance fields are copied, unlike Unity, which also copies private
                // fields marked SerializeField. A List or other plain reference value is handed to
                // the clone as the same object, with no references in it remapped, unlike Unity's
                // serializer, which builds new lists for the clone.
                foreach (FieldInfo field in pair.Key.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // Unity does not serialize delegates, so a clone starts without listeners.
                    if (!typeof(Delegate).IsAssignableFrom(field.FieldType))
                    {
                        field.SetValue(pair.Value, Remap(field.GetValue(pair.Key), map));
                    }
                }
            }

            copy.name = source.name + "(Clone)";
            copy.transform.parent = parent;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.Wake();
            return (T)map[original];
        }

        private static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { active = source.active };
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components)
            {
                map[component] = copy.Add(component.GetType(), false);
            }

            foreach (Transform child in source.transform.children)
            {
                Clone(child.gameObject, map).transform.Attach(copy.transform);
            }

            return copy;
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object obj && map.TryGetValue(obj, out Object copy))
            {
                return copy;
            }

            if (value is Object[] array)
            {
                var remapped = (Object[])array.Clone();
                for (int i = 0; i < array.Length; i++)
                {
                    remapped[i] = (Object)Remap(array[i], map);
                }

                return remapped;
            }

            return value;
        }

        /// <summary>
        /// Destroys a component, or an object with its children, at once; awake scripts get OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Unity instead defers the destruction to the end of the frame and sends OnDisable
            // before OnDestroy; this stub does both at once and never sends OnDisable.
            if (obj is Component component)
            {
                component.gameObject.components.Remove(component);
                component.Kill();
                return;
            }

            var gameObject = (GameObject)obj;
            foreach (Transform child in gameObject.transform.children.ToArray())
            {
                Destroy(child.gameObject);
            }

            foreach (Component part in gameObject.components)
            {
                part.Kill();
            }

            gameObject.destroyed = true;
            GameObject.scene.Remove(gameObject);
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> scene = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        internal bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            scene.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf => active;

        internal bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component
        {
            return (T)Add(typeof(T), true);
        }

        internal Component Add(Type type, bool wake)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;

            // Unity's serializer never leaves a public event field null.
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.FieldType == typeof(UnityEvent) && field.GetValue(component) == null)
                {
                    field.SetValue(component, new UnityEvent());
                }
            }

            components.Add(component);
            if (wake)
            {
                Wake();
            }

            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return InChildren<T>(includeInactive).FirstOrDefault();
        }

        public T[] GetComponentsInChildren<T>()
        {
            return InChildren<T>(false).ToArray();
        }

        /// <summary>
        /// This object first, then its children depth first, leaving out inactive ones unless asked.
        /// </summary>
        private IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return Enumerable.Empty<T>();
            }

            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.InChildren<T>(includeInactive)));
        }

        public void SetActive(bool value)
        {
            // Only Awake is sent on activation, and deactivation sends nothing; Unity also sends
            // OnEnable when an object becomes active and OnDisable when it goes inactive.
            active = value;
            Wake();
        }

        /// <summary>
        /// Awakes the scripts of this object and its children that are active and not yet awake.
        /// </summary>
        internal void Wake()
        {
            if (!activeInHierarchy)
            {
                return;
            }

            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToArray())
            {
                if (!script.awoken)
                {
                    script.awoken = true;
                    script.Send("Awake");
                }
            }

            foreach (Transform child in transform.children.ToArray())
            {
                child.gameObject.Wake();
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return gameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>()
        {
            return gameObject.GetComponentsInChildren<T>();
        }

        public T GetComponentInParent<T>()
        {
            // Inactive objects are searched too, unlike Unity, whose GetComponentInParent skips
            // inactive objects unless told to include them.
            for (Transform current = transform; current != null; current = current.parent)
            {
                T found = current.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }

        internal void Kill()
        {
            destroyed = true;
            if (this is MonoBehaviour script && script.awoken)
            {
                script.Send("OnDestroy");
            }
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;

        internal bool started;

        private readonly List<Coroutine> coroutines = new List<Coroutine>();

        internal bool running => this && enabled && gameObject.activeInHierarchy;

        /// <summary>
        /// Runs the routine to its first yield at once; the frames run the rest.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(routine);
            if (coroutine.Step())
            {
                coroutines.Add(coroutine);
            }
        }

        /// <summary>
        /// Resumes the coroutines that are due; they stop with their object.
        /// </summary>
        internal void RunCoroutines()
        {
            if (!this || !gameObject.activeInHierarchy)
            {
                coroutines.Clear();
                return;
            }

            foreach (Coroutine coroutine in coroutines.ToArray())
            {
                if (coroutine.due && !coroutine.Step())
                {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>
        /// Calls the script's method of that name, private or public, if it has one.
        /// </summary>
        internal void Send(string message)
        {
            // DoNotWrapExceptions lets an exception thrown in the message reach the caller
            // unchanged, unlike Unity, which logs exceptions from messages and goes on.
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
