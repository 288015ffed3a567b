// Plain stand-in for Unity (Transform and RectTransform hierarchy), written from what the scripts call.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public Transform root
        {
            get { return _parent == null ? this : _parent.root; }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        /// <summary>
        /// worldPositionStays is ignored and localPosition never changes, whereas Unity, when it is
        /// true, rewrites the local values so the world position stays.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Link(p, -1);
            Engine.SyncTree(gameObject);
        }

        internal void Link(Transform p, int index)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
            }
            _parent = p;
            if (p != null)
            {
                p.children.Insert(index < 0 ? p.children.Count : index, this);
            }
        }

        public int GetSiblingIndex()
        {
            return _parent == null ? 0 : _parent.children.IndexOf(this);
        }

        public void SetSiblingIndex(int index)
        {
            if (_parent != null)
            {
                _parent.children.Remove(this);
                _parent.children.Insert(Mathf.Clamp(index, 0, _parent.children.Count), this);
            }
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t._parent)
            {
                if (t == p)
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                t = t.children.Find(c => !c.destroyed && c.name == part);
                if (t == null)
                {
                    return null;
                }
            }
            return t;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        /// <summary>
        /// Here this is localPosition whatever the anchors; in Unity it is measured from the
        /// anchors' reference point.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                // Reading anchoredPosition lays out the parent's group first; Unity lays out
                // during its canvas rebuild, not on a read.
                UI.LayoutGroup.LayOut(_parent);
                return new Vector2(localPosition.x, localPosition.y);
            }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        /// <summary>
        /// Size comes from sizeDelta alone, unlike Unity, where anchors that are apart add the
        /// parent's size.
        /// </summary>
        public Rect rect
        {
            get
            {
                UI.LayoutGroup.LayOut(this);
                return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
            }
        }

        internal void CopyFrom(RectTransform s)
        {
            localPosition = s.localPosition;
            localScale = s.localScale;
            sizeDelta = s.sizeDelta;
            anchorMin = s.anchorMin;
            anchorMax = s.anchorMax;
            pivot = s.pivot;
        }
    }
}
