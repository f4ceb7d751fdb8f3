// Stand-in for UnityEngine.UI: the UI components hold their values; Slider raises onValueChanged as its value changes.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
    }

    public class Text : Graphic
    {
        public string text { get; set; } = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class Selectable : UIBehaviour
    {
    }

    public class Toggle : Selectable
    {
        public bool isOn { get; set; }
    }

    public class Slider : Selectable
    {
        public enum Direction
        {
            LeftToRight,
            BottomToTop,
            TopToBottom
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        float mMinValue;
        float mMaxValue = 1f;
        float mValue;

        /// <summary>
        /// This is always LeftToRight with no setter in this stub, unlike Unity, where it can be
        /// set.
        /// </summary>
        public Direction direction { get; }

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get { return mMinValue; }
            set { mMinValue = value; Set(mValue); }
        }

        public float maxValue
        {
            get { return mMaxValue; }
            set { mMaxValue = value; Set(mValue); }
        }

        // Kept between minValue and maxValue; a change raises onValueChanged.
        public float value
        {
            get { return mValue; }
            set { Set(value); }
        }

        void Set(float pValue)
        {
            pValue = Mathf.Clamp(pValue, mMinValue, mMaxValue);
            if (pValue == mValue)
                return;
            mValue = pValue;
            onValueChanged.Invoke(pValue);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        Vector2 mNormalizedPosition;

        /// <summary>
        /// This is always null in this stub, unlike Unity, where content can be set.
        /// </summary>
        public RectTransform content { get; }

        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();

        // The scroll position, 0..1 on each axis; a change raises onValueChanged.
        public Vector2 normalizedPosition
        {
            get { return mNormalizedPosition; }
            set
            {
                if (value.x == mNormalizedPosition.x && value.y == mNormalizedPosition.y)
                    return;
                mNormalizedPosition = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class GraphicRaycaster : UIBehaviour
    {
    }
}
