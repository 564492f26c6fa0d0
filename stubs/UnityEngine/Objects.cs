// Stand-in for the Unity engine: objects, game objects and components, their lifetime and Unity's "fake null".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        string mName = "";
        internal bool mDestroyed;

        public virtual string name { get { return mName; } set { mName = value; } }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.mDestroyed, bNull = (object)b == null || b.mDestroyed;
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return o != null; }
        public override bool Equals(object o) { return this == (o as Object); }
        public override int GetHashCode() { return base.GetHashCode(); }

        public static void Destroy(Object obj) { Destroy(obj, 0); }
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj != null) Engine.mPending.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }
        public static void DestroyImmediate(Object obj) { if ((object)obj != null && !obj.mDestroyed) obj.DestroyNow(); }
        /// <summary>
        /// The flag is ignored here, whereas Unity refuses to destroy an asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { DestroyImmediate(obj); }
        internal virtual void DestroyNow() { mDestroyed = true; }
    }

    public class Component : Object
    {
        internal GameObject mGameObject;
        public GameObject gameObject { get { return mGameObject; } }
        public Transform transform { get { return mGameObject.transform; } }
        public Renderer renderer { get { return mGameObject.renderer; } }
        public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
        public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return mGameObject.GetComponent(type); }
        // This object's and its children's, parents before their children (Unity's order).
        public T[] GetComponentsInChildren<T>() where T : Component
        {
            List<T> found = new List<T>();
            foreach (Component c in mGameObject.GetComponents(typeof(T))) found.Add((T)c);
            // Children are visited whether active or not, while Unity's parameterless version
            // skips inactive ones.
            foreach (Transform child in transform) found.AddRange(child.GetComponentsInChildren<T>());
            return found.ToArray();
        }

        internal override void DestroyNow()
        {
            // Destroying a Transform is skipped silently here, whereas Unity logs an error.
            if (this is Transform) return;
            MonoBehaviour mb = this as MonoBehaviour;
            if (mb != null && mb.enabled) Engine.Send(mb, "OnDisable");
            if (mb != null) Engine.Send(mb, "OnDestroy");
            mDestroyed = true;
            mGameObject.mComponents.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool mEnabled = true;
        /// <summary>
        /// Setting enabled only stores the flag, while Unity sends OnEnable or OnDisable when it
        /// changes.
        /// </summary>
        public bool enabled { get { return mEnabled; } set { mEnabled = value; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool mStarted;
    }

    public sealed class GameObject : Object
    {
        internal List<Component> mComponents = new List<Component>();
        readonly Transform mTransform;
        bool mActive = true;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            mTransform = new Transform();
            mTransform.mGameObject = this;
            mComponents.Add(mTransform);
            Engine.mObjects.Add(this);
        }

        public Transform transform { get { return mTransform; } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        /// <summary>
        /// Only the flag changes here, with no OnEnable or OnDisable sent to scripts as Unity does.
        /// </summary>
        public bool active { get { return mActive; } set { mActive = value; } }
        internal bool activeInHierarchy
        {
            get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); }
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.mGameObject = this;
            mComponents.Add(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                Engine.mScripts.Add(mb);
                // Awake is sent at once even on an inactive object and OnEnable is never sent,
                // whereas Unity waits until the object is active and follows Awake with OnEnable.
                Engine.Send(mb, "Awake");
            }
            return c;
        }
        public Component AddComponent(string typeName)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type t = asm.GetType(typeName);
                if (t != null && typeof(Component).IsAssignableFrom(t)) return AddComponent(t);
            }
            Debug.Log("AddComponent: no script named " + typeName);
            return null;
        }

        public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        // Used by the player stand-in (Show reads the game's components).
        public Component[] GetComponents(Type type) { return mComponents.FindAll(type.IsInstanceOfType).ToArray(); }

        public static GameObject Find(string name)
        {
            foreach (GameObject o in Engine.mObjects)
                if (!o.mDestroyed && o.name == name && o.activeInHierarchy) return o;
            return null;
        }

        internal override void DestroyNow()
        {
            foreach (Component c in mComponents.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && mb.enabled) Engine.Send(mb, "OnDisable");
            }
            foreach (Component c in mComponents.ToArray())
                if (c is MonoBehaviour) Engine.Send((MonoBehaviour)c, "OnDestroy");
            mDestroyed = true;
            foreach (Component c in mComponents) c.mDestroyed = true;
            foreach (Transform child in mTransform) DestroyImmediate(child.gameObject);
            mTransform.Detach();
        }
    }
}
