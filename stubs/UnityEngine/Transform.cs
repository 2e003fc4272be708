// Stand-in for the Unity engine: Transform (parent, ordered children, local/world position and scale, stored rotation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>World position = parent world position + local position * parent lossy scale; rotation is only stored
    /// (no rotation maths), forward is always (0,0,1).</summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        internal Vector3 _localEuler;
        internal Vector3 _localScale = Vector3.one;

        public Vector3 localPosition { get { return _localPosition; } set { _localPosition = value; } }
        public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }
        public Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.position + Vector3.Scale(_localPosition, _parent.lossyScale); }
            set { _localPosition = _parent == null ? value : Div(value - _parent.position, _parent.lossyScale); }
        }
        public Vector3 localEulerAngles { get { return _localEuler; } set { _localEuler = value; } }
        public Vector3 eulerAngles
        {
            get { return _parent == null ? _localEuler : _parent.eulerAngles + _localEuler; }
            set { _localEuler = _parent == null ? value : value - _parent.eulerAngles; }
        }
        public Quaternion localRotation { get { return Quaternion.Euler(_localEuler); } set { _localEuler = value.eulerAngles; } }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
        public Vector3 forward { get { return new Vector3(0, 0, 1); } }

        private static Vector3 Div(Vector3 a, Vector3 s)
        {
            return new Vector3(s.x == 0 ? 0 : a.x / s.x, s.y == 0 ? 0 : a.y / s.y, s.z == 0 ? 0 : a.z / s.z);
        }

        public Transform parent { get { return _parent; } set { SetParent(value, true); } }
        public Transform root { get { Transform t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount { get { return _children.Count; } }
        public Transform GetChild(int index) { return _children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            if (newParent == _parent) return;
            for (Transform t = newParent; t != null; t = t._parent) if (t == this) return;
            Vector3 world = position, scale = lossyScale, euler = eulerAngles;
            List<GameObject> tree = EngineDriver.Subtree(_go);
            bool[] was = new bool[tree.Count];
            for (int i = 0; i < tree.Count; i++) was[i] = tree[i].activeInHierarchy;
            if (_parent != null) _parent._children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent._children.Add(this);
            if (worldPositionStays)
            {
                position = world;
                _localScale = _parent == null ? scale : Div(scale, _parent.lossyScale);
                eulerAngles = euler;
            }
            EngineDriver.ActivationChanged(tree, was);
        }

        /// <summary>A descendant by name path "a/b/c".</summary>
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children) if (c._go.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string name) { return Find(name); }

        /// <summary>Enumerates a snapshot of the children, so re-parenting inside the loop is safe.</summary>
        public IEnumerator GetEnumerator() { return new List<Transform>(_children).GetEnumerator(); }
    }
}
