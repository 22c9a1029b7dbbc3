// Stand-in for the Unity engine's Transform and RectTransform (UnityEngine): the object
// hierarchy and its local and world poses. Own code from Unity's documented behaviour.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        private Vector3 localPos;
        private Quaternion localRot = Quaternion.identity;
        private Vector3 localScl = Vector3.one;

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public int childCount { get { return children.Count; } }

        /// <summary>
        /// An index outside 0 to childCount-1 throws the list's ArgumentOutOfRangeException in this
        /// stub, unlike Unity, which throws a UnityException saying the child is out of bounds.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            if (parentTransform != null)
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent != null)
                newParent.children.Add(this);

            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                localScl = newParent == null ? worldScale : Divide(worldScale, newParent.lossyScale);
            }

            if (wasActive != gameObject.activeInHierarchy)
                Engine.ActivityChanged(gameObject, !wasActive);
        }

        public Vector3 position
        {
            get { return parentTransform == null ? localPos : parentTransform.TransformPoint(localPos); }
            set { localPos = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRot : parentTransform.rotation * localRot; }
            set { localRot = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return parentTransform == null ? localScl : Vector3.Scale(parentTransform.lossyScale, localScl); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return localRot.eulerAngles; }
            set { localRot = Quaternion.Euler(value); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 inParent = localPos + localRot * Vector3.Scale(localScl, point);
            return parentTransform == null ? inParent : parentTransform.TransformPoint(inParent);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 inParent = parentTransform == null ? point : parentTransform.InverseTransformPoint(point);
            return Divide(Quaternion.Inverse(localRot) * (inParent - localPos), localScl);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }

        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        // About the object's own (local) axes, as Space.Self.
        public void Rotate(Vector3 axis, float angle) { localRot = localRot * Quaternion.AngleAxis(angle, axis); }

        public void Rotate(Vector3 eulers) { localRot = localRot * Quaternion.Euler(eulers); }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        // A direct child by name, or a path of names separated by '/'.
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in current.children)
                {
                    if (child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                    return null;
                current = next;
            }
            return current;
        }

        // Swaps this transform for a RectTransform keeping pose, parent and children.
        internal Transform ReplaceWith(Transform replacement)
        {
            replacement.gameObject = gameObject;
            replacement.localPos = localPos;
            replacement.localRot = localRot;
            replacement.localScl = localScl;
            replacement.parentTransform = parentTransform;
            replacement.children = children;
            if (parentTransform != null)
                parentTransform.children[parentTransform.children.IndexOf(this)] = replacement;
            foreach (Transform child in children)
                child.parentTransform = replacement;
            gameObject.components[gameObject.components.IndexOf(this)] = replacement;
            gameObject.transform = replacement;
            return replacement;
        }

        private static Vector3 Divide(Vector3 a, Vector3 b)
        {
            return new Vector3(b.x == 0 ? 0 : a.x / b.x, b.y == 0 ? 0 : a.y / b.y, b.z == 0 ? 0 : a.z / b.z);
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// A plain field with no anchors or pivot, so here it serves only as the size; in Unity
        /// sizeDelta is measured against the distance between the anchors and equals the size only
        /// when the anchors meet.
        /// </summary>
        public Vector2 sizeDelta;
    }
}
