// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        public virtual bool IsActive() => false;
        protected virtual void OnRectTransformDimensionsChange() { }
    }
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get => null; set { } }
        public GameObject currentSelectedGameObject => null;
        public int pixelDragThreshold { get => 0; set { } }
    }
    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData { }
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0}
        public InputButton button { get => default; set { } }
        public int pointerId { get => 0; set { } }
        public Vector2 position { get => default; set { } }
        public Vector2 pressPosition { get => default; set { } }
        public Camera pressEventCamera => null;
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { }
    public interface IPointerExitHandler : IEventSystemHandler { }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { }
    public interface IScrollHandler : IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { }
    public interface IDeselectHandler : IEventSystemHandler { }
    public interface ISubmitHandler : IEventSystemHandler { }
}
namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public abstract class UnityEventBase { public void RemoveAllListeners() { } }
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { }
        public void Invoke() { }
    }
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { }
        public void Invoke(T0 arg0) { }
    }
}
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get => default; set { } }
        public virtual Material material { get => null; set { } }
        public RectTransform rectTransform => null;
        public CanvasRenderer canvasRenderer => null;
        public virtual void SetAllDirty() { }
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }
    public abstract class MaskableGraphic : Graphic
    {
        public class CullStateChangedEvent : UnityEvent<bool> { }
        public CullStateChangedEvent onCullStateChanged { get => null; set { } }
    }
    public class Image : MaskableGraphic
    {
        public Sprite sprite { get => null; set { } }
        public Sprite overrideSprite { get => null; set { } }
    }
    public class RawImage : MaskableGraphic { }
    public class Text : MaskableGraphic
    {
        public virtual string text { get => null; set { } }
    }
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public bool interactable { get => false; set { } }
        public SpriteState spriteState { get => default; set { } }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
    public struct SpriteState { public Sprite highlightedSprite { get => null; set { } } public Sprite pressedSprite { get => null; set { } } public Sprite disabledSprite { get => null; set { } } }
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get => null; set { } }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public bool isOn { get => false; set { } }
        public virtual void OnPointerClick(PointerEventData eventData) { }
    }
    public class Slider : Selectable
    {
        public RectTransform fillRect { get => null; set { } }
        public virtual float value { get => 0; set { } }
    }
    public class InputField : Selectable, ISubmitHandler
    {
        public string text { get => null; set { } }
        public bool isFocused => false;
        public void DeactivateInputField() { }
        public virtual void OnSubmit(BaseEventData eventData) { }
    }
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IScrollHandler
    {
        public enum MovementType { Elastic}
        public RectTransform content { get => null; set { } }
        public RectTransform viewport { get => null; set { } }
        protected RectTransform viewRect => null;
        public bool horizontal { get => false; set { } }
        public bool vertical { get => false; set { } }
        public MovementType movementType { get => default; set { } }
        public float elasticity { get => 0; set { } }
        public bool inertia { get => false; set { } }
        public float decelerationRate { get => 0; set { } }
        public float scrollSensitivity { get => 0; set { } }
        public Vector2 velocity { get => default; set { } }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        protected virtual void LateUpdate() { }
    }
    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding { get => null; set { } }
    }
    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get => default; set { } }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class CanvasScaler : UIBehaviour
    {
        public float scaleFactor { get => 0; set { } }
    }
    public class AspectRatioFitter : UIBehaviour
    {
        public float aspectRatio { get => 0; set { } }
    }
}
namespace UnityEngine.Advertisements
{
    // the project only names this namespace
    internal static class NamespacePlaceholder { }
}
namespace UnityEngine.iOS
{
    // the project only names this namespace
    internal static class NamespacePlaceholder { }
}
namespace UnityEngine.SocialPlatforms
{
    // the project only names this namespace
    internal static class NamespacePlaceholder { }
}
namespace UnityEngine.SocialPlatforms.GameCenter
{
    // the project only names this namespace
    internal static class NamespacePlaceholder { }
}
namespace UnityEngine.SceneManagement
{
    // the project only names this namespace
    internal static class NamespacePlaceholder { }
}
