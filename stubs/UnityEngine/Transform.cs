// Stand-in for Unity's Transform: the parent/child hierarchy with local and world position and
// rotation. localScale is kept as data and does not enter the world position.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform _parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return _parent; } }

        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var go = gameObject;
            var wasActive = go.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            if (_parent != null) _parent.children.Remove(this);
            else Engine.roots.Remove(go);
            _parent = newParent;
            if (_parent != null) _parent.children.Add(this);
            else if (!go.destroyed) Engine.roots.Add(go);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
            }
            if (wasActive && !go.activeInHierarchy) Engine.Deactivate(go);
            else if (!wasActive && go.activeInHierarchy) Engine.Activate(go);
        }

        public Vector3 position
        {
            get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
            set { localPosition = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * (value - _parent.position); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
            set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }
        public Matrix4x4 localToWorldMatrix { get { return new Matrix4x4(); } }

        /// <summary>
        /// Rotates and offsets the point but never scales it, whereas Unity's TransformPoint also
        /// applies the transform's scale.
        /// </summary>
        public Vector3 TransformPoint(Vector3 point) { return position + rotation * point; }

        public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            var dir = worldPosition - position;
            if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
