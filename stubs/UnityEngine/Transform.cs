// Stand-in for UnityEngine.Transform and RectTransform: parent and children, local and world placement, rect layout.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform mParent;
        internal readonly List<Transform> mChildren = new List<Transform>();
        Vector3 mLocalPosition;
        Quaternion mLocalRotation = Quaternion.identity;
        Vector3 mLocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return mParent; }
        }

        public int childCount
        {
            get { return mChildren.Count; }
        }

        public Vector3 localPosition
        {
            get { return mLocalPosition; }
            set { mLocalPosition = value; }
        }

        public Vector3 localScale
        {
            get { return mLocalScale; }
            set { mLocalScale = value; }
        }

        public Quaternion localRotation
        {
            get { return mLocalRotation; }
            set { mLocalRotation = value; }
        }

        public Vector3 position
        {
            get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
            set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        internal Vector3 localEulerAngles
        {
            get { return mLocalRotation.eulerAngles; }
            set { mLocalRotation = Quaternion.Euler(value.x, value.y, value.z); }
        }

        internal Quaternion rotation
        {
            get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
            set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // The worldPositionStays argument is ignored, so local values are always kept, unlike
            // Unity, which adjusts them to keep the world placement when it is true.
            Link(parent);
            gameObject.RefreshTree();
            OnParentChanged();
        }

        public Transform GetChild(int index)
        {
            return mChildren[index];
        }

        // Finds a child by name or by path ("a/b"), inactive ones included.
        public Transform Find(string n)
        {
            var lResult = this;
            foreach (var lName in n.Split('/'))
            {
                lResult = lResult.mChildren.Find(c => c.gameObject.mName == lName);
                if (lResult == null)
                    return null;
            }
            return lResult;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        public Vector3 TransformPoint(Vector3 position)
        {
            var lPoint = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, position);
            return mParent == null ? lPoint : mParent.TransformPoint(lPoint);
        }

        public Vector3 InverseTransformPoint(Vector3 pPosition)
        {
            var lPoint = Quaternion.Inverse(mLocalRotation) * ((mParent == null ? pPosition : mParent.InverseTransformPoint(pPosition)) - mLocalPosition);
            return new Vector3(Divide(lPoint.x, mLocalScale.x), Divide(lPoint.y, mLocalScale.y), Divide(lPoint.z, mLocalScale.z));
        }

        public IEnumerator GetEnumerator()
        {
            return mChildren.ToArray().GetEnumerator();
        }

        internal void Link(Transform pParent)
        {
            if (mParent != null)
                mParent.mChildren.Remove(this);
            mParent = pParent;
            if (pParent != null)
                pParent.mChildren.Add(this);
        }

        internal virtual void CopyFrom(Transform pSource)
        {
            mLocalPosition = pSource.mLocalPosition;
            mLocalRotation = pSource.mLocalRotation;
            mLocalScale = pSource.mLocalScale;
        }

        // Turns the object's Transform into a RectTransform in its place in the tree.
        internal RectTransform ToRect()
        {
            var lRect = new RectTransform { mGameObject = mGameObject };
            lRect.CopyFrom(this);
            if (mParent != null)
                mParent.mChildren[mParent.mChildren.IndexOf(this)] = lRect;
            lRect.mParent = mParent;
            lRect.mChildren.AddRange(mChildren);
            foreach (var lChild in mChildren)
                lChild.mParent = lRect;
            mGameObject.ReplaceTransform(lRect);
            mDestroyed = true;
            return lRect;
        }

        internal virtual void OnParentChanged()
        {
        }

        static float Divide(float pValue, float pBy)
        {
            return pBy == 0f ? 0f : pValue / pBy;
        }
    }

    public sealed class RectTransform : Transform
    {
        Vector2 mAnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 mAnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 mSizeDelta = new Vector2(100f, 100f);

        internal RectTransform()
        {
        }

        // Size: the parent's size between the anchors plus sizeDelta; pivot in the centre.
        public Rect rect
        {
            get
            {
                var lParent = parent as RectTransform;
                var lParentSize = lParent != null ? lParent.rect.size : Vector2.zero;
                var lSize = new Vector2(lParentSize.x * (mAnchorMax.x - mAnchorMin.x) + mSizeDelta.x, lParentSize.y * (mAnchorMax.y - mAnchorMin.y) + mSizeDelta.y);
                return new Rect(-lSize.x / 2, -lSize.y / 2, lSize.x, lSize.y);
            }
        }

        public Vector2 anchorMin
        {
            get { return mAnchorMin; }
            set { Change(ref mAnchorMin, value); }
        }

        public Vector2 anchorMax
        {
            get { return mAnchorMax; }
            set { Change(ref mAnchorMax, value); }
        }

        public Vector2 sizeDelta
        {
            get { return mSizeDelta; }
            set { Change(ref mSizeDelta, value); }
        }

        internal override void CopyFrom(Transform pSource)
        {
            base.CopyFrom(pSource);
            var lSource = pSource as RectTransform;
            if (lSource != null)
            {
                mAnchorMin = lSource.mAnchorMin;
                mAnchorMax = lSource.mAnchorMax;
                mSizeDelta = lSource.mSizeDelta;
            }
        }

        internal override void OnParentChanged()
        {
            DimensionsChanged();
        }

        void Change(ref Vector2 pField, Vector2 pValue)
        {
            if (pField.x == pValue.x && pField.y == pValue.y)
                return;
            pField = pValue;
            DimensionsChanged();
        }

        // Unity tells the active UI behaviours of this object and the rects below it that their size changed.
        void DimensionsChanged()
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (var lBehaviour in gameObject.mComponents.ToArray())
            {
                var lMono = lBehaviour as MonoBehaviour;
                if (lMono != null && lMono.mRunning)
                    lMono.Send("OnRectTransformDimensionsChange");
            }
            foreach (var lChild in mChildren.ToArray())
                if (lChild is RectTransform)
                    ((RectTransform)lChild).DimensionsChanged();
        }
    }
}
