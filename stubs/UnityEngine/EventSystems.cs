// Stand-in for UnityEngine.EventSystems: UIBehaviour, the pointer and drag handler interfaces and the pointer's data.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // Sent when the object's RectTransform changes size.
        protected virtual void OnRectTransformDimensionsChange()
        {
        }
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    // Where the pointer is and where it went down, in screen pixels.
    public class PointerEventData
    {
        public Vector2 position { get; }
        public Vector2 pressPosition { get; }
    }
}
