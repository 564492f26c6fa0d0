// Stand-in for the Unity engine: the transform hierarchy (local position, rotation and scale; world values through the parents).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps each transform's local position, rotation and scale with a parent link and a child
    /// list, and works out world values by walking up the parents.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        Vector3 mPosition;
        Quaternion mRotation = Quaternion.identity;
        Vector3 mScale = Vector3.one;
        Transform mParent;
        readonly List<Transform> mChildren = new List<Transform>();

        bool HasParent { get { return (object)mParent != null; } }

        // Setting the parent keeps the world position, rotation and scale (Unity's rule).
        public Transform parent
        {
            get { return mParent; }
            set
            {
                if ((object)value == (object)mParent) return;
                for (Transform t = value; (object)t != null; t = t.mParent)
                    if ((object)t == (object)this) { Debug.LogError("Setting the parent of " + name + " would make a cycle; ignored."); return; }
                Vector3 pos = position, scale = lossyScale;
                Quaternion rot = rotation;
                Detach();
                mParent = value;
                if (HasParent) mParent.mChildren.Add(this);
                Vector3 ps = HasParent ? mParent.lossyScale : Vector3.one;
                mRotation = HasParent ? Quaternion.Inverse(mParent.rotation) * rot : rot;
                mScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
                position = pos;
            }
        }
        internal void Detach()
        {
            if (HasParent) mParent.mChildren.Remove(this);
            mParent = null;
        }

        public Vector3 localPosition { get { return mPosition; } set { mPosition = value; } }
        public Vector3 localScale { get { return mScale; } set { mScale = value; } }
        /// <summary>
        /// Read-only here, while Unity's localRotation also has a setter.
        /// </summary>
        public Quaternion localRotation { get { return mRotation; } }
        public Vector3 position
        {
            get { return HasParent ? mParent.TransformPoint(mPosition) : mPosition; }
            set { mPosition = HasParent ? mParent.InverseTransformPoint(value) : value; }
        }
        /// <summary>
        /// Internal here, while Unity makes rotation, lossyScale, TransformPoint and
        /// InverseTransformPoint public.
        /// </summary>
        internal Quaternion rotation { get { return HasParent ? mParent.rotation * mRotation : mRotation; } }
        internal Vector3 lossyScale { get { return HasParent ? Vector3.Scale(mParent.lossyScale, mScale) : mScale; } }
        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { mRotation = HasParent ? Quaternion.Inverse(mParent.rotation) * Quaternion.Euler(value) : Quaternion.Euler(value); }
        }
        public void Rotate(Vector3 eulers) { mRotation = mRotation * Quaternion.Euler(eulers); }

        internal Vector3 TransformPoint(Vector3 p)
        {
            p = mPosition + mRotation * Vector3.Scale(mScale, p);
            return HasParent ? mParent.TransformPoint(p) : p;
        }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            if (HasParent) p = mParent.InverseTransformPoint(p);
            p = Quaternion.Inverse(mRotation) * (p - mPosition);
            return new Vector3(Div(p.x, mScale.x), Div(p.y, mScale.y), Div(p.z, mScale.z));
        }
        static float Div(float a, float b) { return b == 0 ? 0 : a / b; }

        public int childCount { get { return mChildren.Count; } }
        // A copy: the game destroys children while it goes through them.
        public IEnumerator GetEnumerator() { return new List<Transform>(mChildren).GetEnumerator(); }
    }
}
