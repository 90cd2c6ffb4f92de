// Stand-in for the engine's UnityEngine.GameObject: a named object in the scene holding components.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every game object in the scene, in creation order.
        /// </summary>
        internal static readonly List<GameObject> all = new List<GameObject>();

        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            all.Add(this);
            AddComponent<Transform>();
        }

        public GameObject()
            : this("New Game Object")
        {
        }

        public Transform transform { get { return GetComponent<Transform>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in all)
            {
                if (go.name == name)
                    return go;
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>
        /// Adds a new component. A behaviour gets Awake and OnEnable at once, as the engine does, and
        /// Start before its first Update.
        /// </summary>
        internal Component AddComponent(System.Type componentType)
        {
            Component c = (Component)System.Activator.CreateInstance(componentType, true);
            c.gameObject = this;
            c.name = name;
            components.Add(c);
            MonoBehaviour behaviour = c as MonoBehaviour;
            if (behaviour != null)
            {
                EngineLoop.FillSerializedFields(behaviour);
                EngineLoop.Send(behaviour, "Awake");
                EngineLoop.Send(behaviour, "OnEnable");
            }
            return c;
        }

        internal T GetComponent<T>() where T : Component
        {
            return (T)GetComponent(typeof(T));
        }

        internal Component GetComponent(System.Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        /// <summary>
        /// The first component whose type has the given name.
        /// </summary>
        public Component GetComponent(string type)
        {
            foreach (Component c in components)
            {
                for (System.Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.Name == type)
                        return c;
                }
            }
            return null;
        }

        /// <summary>
        /// A new game object with the same name and a copy of each component (fields copied).
        /// </summary>
        internal GameObject Clone()
        {
            GameObject copy = new GameObject(name);
            foreach (Component c in components)
            {
                if (c is Transform)
                    continue;
                Component cc = copy.AddComponent(c.GetType());
                foreach (System.Reflection.FieldInfo f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                {
                    if (f.DeclaringType == typeof(Component) || f.DeclaringType == typeof(Object) || f.DeclaringType == typeof(MonoBehaviour))
                        continue;
                    f.SetValue(cc, f.GetValue(c));
                }
            }
            return copy;
        }
    }
}
