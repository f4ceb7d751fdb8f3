/*
 * Fits a level field into the part of the screen left free by interface margins, scaling and
 * moving the field instead of the camera. Awake finds the camera, the interface canvas and the
 * field, and Initialize relies on those references. Initialize stores the level size and position,
 * lays the field out and drops it in with a bounce tween. LateUpdate repeats the layout whenever
 * the camera's visible world size changes.
 */
using CyvoVia.Core;
using CyvoVia.Core.Math;
using DG.Tweening;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Utils
{
    sealed class LevelCamera : MonoBehaviour
    {
        const float CameraOffset = 0.16f;

        /// <summary>
        /// Margins in interface pixels; InterfaceSize works out to (300, 300) and Offset to (-30,
        /// 30).
        /// </summary>
        public static readonly Vector4 Interface = new Vector4(180, 120, 120, 180);
        public static readonly Vector2 InterfaceSize = new Vector2(Interface.x + Interface.z, Interface.w + Interface.y);
        public static readonly Vector2 Offset = (new Vector2(Interface.z - Interface.x, Interface.w - Interface.y)) / 2;

        Vector2i mSize;
        Vector3 mPosition;
        Vector2 mCameraSize = Vector2.zero;
        Camera mCamera;
        RectTransform mInterface;
        Transform mLevelField;

        float OrthographicSize
        {
            get {
                var lInterfaceSize = mInterface.rect.size;
                var lSize = mSize.ToUnity();

                // Enlarges the level by the share of the interface the margins take on one axis.
                // With a 1200-pixel-tall interface, 1 - 300/1200 = 0.75, so a level 10 cells high
                // needs a span of 13.33.
                if (mCamera.aspect < 1)
                    lSize.y /= 1 - InterfaceSize.y / lInterfaceSize.y;
                else
                    lSize.x /= 1 - InterfaceSize.x / lInterfaceSize.x;

                var lResult = Mathf.Max(lSize.y, lSize.x / mCamera.aspect);

                // Halves the larger fitting span, since orthographic size is half the view height,
                // then adds a margin that grows in portrait.
                return lResult / 2 + Mathf.Max(CameraOffset, CameraOffset / mCamera.aspect);
            }
        }

        Vector3 CorrectPosition
        {
            get {
                var lResult = Vector3.zero;
                var lInterfaceSize = mInterface.rect.size;

                // Converts the pixel Offset into world units using the camera's world size over
                // the interface's pixel size.
                if (mCamera.aspect < 1)
                    lResult.y = mCameraSize.y * Offset.y / lInterfaceSize.y;
                else
                    lResult.x = mCameraSize.x * Offset.x / lInterfaceSize.x;

                return lResult;
            }
        }

        void Awake()
        {
            mCamera = GetComponent<Camera>();
            mInterface = GameObject.Find("/Interface").GetComponent<RectTransform>();
            mLevelField = GameObject.Find("/Level Field").transform;
        }
        
        void LateUpdate()
        {

            // mCameraSize starts at zero, so the first frame always lays the field out.
            var lSize = UnityUtils.OrthographicBounds(mCamera).size;

            if (lSize.x != mCameraSize.x || lSize.y != mCameraSize.y)
            {
                mCameraSize = lSize;
                UpdateScale();
            }
        }

        void UpdateScale()
        {
            // Scaling the field by the camera's actual size over the size the level needs makes
            // the level fit without changing the camera.
            var lScale = mCamera.orthographicSize / OrthographicSize;
            mCameraSize = UnityUtils.OrthographicBounds(mCamera).size;

            // Stops any running intro tween so that it cannot overwrite the new scale and
            // position.
            mLevelField.DOKill();
            mLevelField.localScale = new Vector3(lScale, lScale, lScale);
            mLevelField.localPosition = (mPosition - CorrectPosition) * lScale;

            var lSpriteRenderer = GetComponentInChildren<SpriteRenderer>();
            var lSpriteTransform = lSpriteRenderer.transform;

            if (lSpriteRenderer.sprite == null)
                return;

            var lSpriteExtents = lSpriteRenderer.sprite.bounds.extents;
            // Extents are half-sizes, so the 0.5 turns each ratio into view size over sprite size;
            // taking the larger ratio makes the sprite cover the view on both axes.
            var lSpriteScale = Mathf.Max(mCameraSize.y / lSpriteExtents.y, mCameraSize.x / lSpriteExtents.x) * 0.5f;

            lSpriteTransform.localScale = new Vector3(lSpriteScale, lSpriteScale, lSpriteScale);
        }

        public void Initialize(Vector2i pSize, Vector3 pPosition)
        {
            mSize = pSize;
            mPosition = pPosition;
            UpdateScale();

            var lPosition = mLevelField.localPosition;

            // Starts the field one view height above its place and tweens it back over 1.2 s after
            // a 0.3 s delay.
            mLevelField.localPosition = lPosition + new Vector3(0, mCameraSize.y, 0);
            mLevelField.DOLocalMove(lPosition, 1.2f).SetEase(Ease.OutBounce).SetDelay(0.3f);
        }
    }
}
