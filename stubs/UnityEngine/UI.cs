// Plain stand-in for the engine (UnityEngine): the types and members the project's code calls.
// UI components are data holders: nothing is drawn or laid out; events and selection work as the engine's do.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
        protected virtual void OnRectTransformDimensionsChange() { }
    }
    public class EventSystem : UIBehaviour
    {
        // enabled event systems, the current one first
        static readonly List<EventSystem> s_systems = new List<EventSystem>();
        public static EventSystem current
        {
            get { s_systems.RemoveAll(e => e == null); return s_systems.Count > 0 ? s_systems[0] : null; }
            set { if (s_systems.Remove(value)) s_systems.Insert(0, value); }
        }
        GameObject m_selected;
        public GameObject currentSelectedGameObject => m_selected;
        public int pixelDragThreshold { get; set; } = 10;
        protected override void OnEnable() { base.OnEnable(); s_systems.Add(this); }
        protected override void OnDisable() { s_systems.Remove(this); base.OnDisable(); }
        // the old selection's selectables get OnDeselect, the new one's OnSelect
        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_selected == selected) return;
            GameObject old = m_selected;
            m_selected = selected;
            // Only Selectable components are told here, unlike the engine, which sends deselect
            // and select to every IDeselectHandler and ISelectHandler on the object.
            if (old != null) foreach (var s in old.GetComponents<UI.Selectable>()) s.OnDeselect(new BaseEventData());
            if (selected != null) foreach (var s in selected.GetComponents<UI.Selectable>()) s.OnSelect(new BaseEventData());
        }
    }
    public abstract class AbstractEventData { }
    public class BaseEventData : AbstractEventData { }
    public class PointerEventData : BaseEventData
    {
        /// <summary>
        /// Only Left is defined in this stub; the engine's InputButton also has Right and Middle.
        /// </summary>
        public enum InputButton { Left = 0}
        public InputButton button { get; set; }
        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        // no cameras render, so no raycast names one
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
    // Listeners added from code are not serialized: a clone made by Instantiate starts without them, as in the engine.
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] List<Delegate> m_calls;
        internal void add(Delegate call) { if (call != null) (m_calls ??= new List<Delegate>()).Add(call); }
        internal void remove(Delegate call) { m_calls?.Remove(call); }
        // a copy, so a listener may add or remove listeners while the event runs
        internal Delegate[] calls() => m_calls == null ? Array.Empty<Delegate>() : m_calls.ToArray();
        public void RemoveAllListeners() { m_calls?.Clear(); }
    }
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => add(call);
        public void RemoveListener(UnityAction call) => remove(call);
        public void Invoke() { foreach (UnityAction c in calls()) c(); }
    }
    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => add(call);
        public void RemoveListener(UnityAction<T0> call) => remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls()) c(arg0); }
    }
}
namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;
    using UnityEngine.Events;
    [RequireComponent(typeof(RectTransform)), RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_defaultMaterial;
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        // without its own material a graphic shows the shared default one, as the engine's does
        public virtual Material material
        {
            get
            {
                if (m_Material != null) return m_Material;
                if (s_defaultMaterial == null) s_defaultMaterial = new Material { name = "Default UI Material" };
                return s_defaultMaterial;
            }
            set => m_Material = value;
        }
        public RectTransform rectTransform => transform as RectTransform;
        public CanvasRenderer canvasRenderer
        {
            get
            {
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                return r != null ? r : gameObject.AddComponent<CanvasRenderer>();
            }
        }
        // nothing is drawn, so there is nothing to rebuild; subclasses hook here as in the engine
        public virtual void SetAllDirty() { }
        protected override void OnEnable() { base.OnEnable(); SetAllDirty(); }
        // no tween: the renderer's alpha takes the target at once
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { canvasRenderer.SetAlpha(alpha); }
    }
    public abstract class MaskableGraphic : Graphic
    {
        [Serializable] public class CullStateChangedEvent : UnityEvent<bool> { }
        [SerializeField] CullStateChangedEvent m_OnCullStateChanged = new CullStateChangedEvent();
        public CullStateChangedEvent onCullStateChanged { get => m_OnCullStateChanged; set => m_OnCullStateChanged = value; }
        [NonSerialized] bool m_clipQueued;
        protected override void OnEnable()
        {
            base.OnEnable();
            CanvasRenderer r = GetComponent<CanvasRenderer>();
            if (r != null && r.cull) queueClip();
        }
        // The clipping pass of the next frame: nothing is drawn, so every graphic lies inside its
        // clip rect; a culled one is shown again and told so (onCullStateChanged(false)).
        internal void queueClip()
        {
            if (m_clipQueued) return;
            m_clipQueued = true;
            PlayerLoop.Post(() =>
            {
                m_clipQueued = false;
                if (this == null || !isActiveAndEnabled) return;
                CanvasRenderer r = GetComponent<CanvasRenderer>();
                if (r == null || !r.cull) return;
                r.setCull(false);
                onCullStateChanged.Invoke(false);
            });
        }
    }
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [NonSerialized] Sprite m_OverrideSprite;
        public Sprite sprite { get => m_Sprite; set { if (m_Sprite != value) { m_Sprite = value; SetAllDirty(); } } }
        // falls back to sprite while no override is set
        public Sprite overrideSprite
        {
            get => m_OverrideSprite != null ? m_OverrideSprite : sprite;
            set { if (m_OverrideSprite != value) { m_OverrideSprite = value; SetAllDirty(); } }
        }
    }
    public class RawImage : MaskableGraphic { }
    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = string.Empty;
        public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
    }
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] SpriteState m_SpriteState;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public SpriteState spriteState { get => m_SpriteState; set => m_SpriteState = value; }
        /// <summary>
        /// Returns only the flag in this stub; the engine's IsInteractable is also false when a
        /// parent CanvasGroup blocks interaction.
        /// </summary>
        public virtual bool IsInteractable() { return m_Interactable; }
        // a press with the left button selects the object in the current event system
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (interactable && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }
    [Serializable]
    public struct SpriteState { public Sprite highlightedSprite { get; set; } public Sprite pressedSprite { get; set; } public Sprite disabledSprite { get; set; } }
    /// <summary>
    /// In this stub a submit never runs onClick because there is no OnSubmit, unlike the engine's
    /// Button, which presses on submit.
    /// </summary>
    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        // a left click on an active, interactable button runs onClick
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && interactable) onClick.Invoke();
        }
    }
    /// <summary>
    /// In this stub a submit never flips isOn because there is no OnSubmit, unlike the engine's
    /// Toggle, which toggles on submit.
    /// </summary>
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        // a change runs onValueChanged with the new state
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsActive() && interactable) isOn = !isOn;
        }
    }
    public class Slider : Selectable
    {
        [SerializeField] RectTransform m_FillRect;
        [SerializeField] float m_Value;
        public RectTransform fillRect { get => m_FillRect; set => m_FillRect = value; }
        // kept within 0..1, the default range
        public virtual float value { get => m_Value; set => m_Value = Math.Clamp(value, 0f, 1f); }
    }
    public class InputField : Selectable, ISubmitHandler
    {
        [SerializeField] string m_Text = string.Empty;
        [NonSerialized] bool m_focused;
        public string text { get => m_Text; set => m_Text = value ?? string.Empty; }
        // focused from selection (or submit) until deselected or deactivated
        public bool isFocused => m_focused;
        public void DeactivateInputField() { m_focused = false; }
        public override void OnSelect(BaseEventData eventData) { base.OnSelect(eventData); if (IsActive() && interactable) m_focused = true; }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && interactable && !m_focused) m_focused = true; }
    }
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IInitializePotentialDragHandler, IScrollHandler
    {
        /// <summary>
        /// Only Elastic is defined in this stub; the engine's MovementType also has Unrestricted
        /// and Clamped.
        /// </summary>
        public enum MovementType { Elastic}
        [SerializeField] RectTransform m_Content, m_Viewport;
        [SerializeField] bool m_Horizontal = true, m_Vertical = true, m_Inertia = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f, m_DecelerationRate = 0.135f, m_ScrollSensitivity = 1f;
        [NonSerialized] Vector2 m_Velocity;
        [NonSerialized] bool m_Dragging;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        // the viewport, or this object's own rect when none is set
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : transform as RectTransform;
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public MovementType movementType { get => m_MovementType; set => m_MovementType = value; }
        public float elasticity { get => m_Elasticity; set => m_Elasticity = value; }
        public bool inertia { get => m_Inertia; set => m_Inertia = value; }
        public float decelerationRate { get => m_DecelerationRate; set => m_DecelerationRate = value; }
        public float scrollSensitivity { get => m_ScrollSensitivity; set => m_ScrollSensitivity = value; }
        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            m_Velocity = Vector2.zero;
            m_Dragging = true;
        }
        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }
        // When not dragged the content moves with the velocity, which decays by decelerationRate per
        // second (inertia) or stops. Nothing is laid out, so there are no content bounds to spring back to.
        protected virtual void LateUpdate()
        {
            if (m_Content == null || m_Dragging) return;
            // This stub steps by the scaled Time.deltaTime, unlike the engine's ScrollRect, which
            // uses Time.unscaledDeltaTime.
            float dt = Time.deltaTime;
            Vector2 v = m_Velocity;
            if (!m_Horizontal) v.x = 0;
            if (!m_Vertical) v.y = 0;
            if (inertia)
            {
                v *= (float)Math.Pow(m_DecelerationRate, dt);
                if (Math.Abs(v.x) < 1) v.x = 0;
                if (Math.Abs(v.y) < 1) v.y = 0;
            }
            else v = Vector2.zero;
            m_Velocity = v;
            if (v != Vector2.zero) m_Content.anchoredPosition += v * dt;
        }
    }
    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] RectOffset m_Padding = new RectOffset();
        public RectOffset padding { get => m_Padding; set => m_Padding = value; }
    }
    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] Vector2 m_CellSize = new Vector2(100, 100);
        public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
    }
    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1;
        public float scaleFactor { get => m_ScaleFactor; set => m_ScaleFactor = Math.Max(0.01f, value); }
    }
    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1;
        public float aspectRatio { get => m_AspectRatio; set => m_AspectRatio = value; }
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
