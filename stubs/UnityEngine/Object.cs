// Stand-in for the engine's UnityEngine.Object: the base of everything the engine owns (game
// objects, components, assets), with Instantiate and Destroy.
namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool destroyed;

        /// <summary>
        /// A copy of a game object with copies of its components; other objects are copied field by
        /// field.
        /// </summary>
        public static Object Instantiate(Object original)
        {
            GameObject go = original as GameObject;
            if (go != null)
                return go.Clone();
            Object copy = (Object)original.MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        /// <summary>
        /// A destroyed game object leaves the scene with its components; a destroyed component leaves
        /// its game object. OnDestroy is sent to destroyed behaviours.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null || obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                GameObject.all.Remove(go);
                go.destroyed = true;
                foreach (Component c in go.components.ToArray())
                    Destroy(c);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                MonoBehaviour behaviour = component as MonoBehaviour;
                if (behaviour != null)
                    EngineLoop.Send(behaviour, "OnDestroy");
                return;
            }
            obj.destroyed = true;
        }

        /// <summary>
        /// As in the engine, a destroyed object compares equal to null.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aIsNull = (object)a == null || a.destroyed;
            bool bIsNull = (object)b == null || b.destroyed;
            if (aIsNull || bIsNull)
                return aIsNull && bIsNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
