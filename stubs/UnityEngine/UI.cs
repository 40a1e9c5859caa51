// Stand-in for the Unity engine's UI module (UnityEngine.UI, UnityEngine.Events,
// UnityEngine.EventSystems): graphics, text, buttons, input fields and scroll rects, with no renderer.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Holds the calls set up in a prefab (persistent: a target, a method and an argument), which
    /// RemoveAllListeners keeps and Instantiate copies, as Unity's inspector-set listeners are.
    /// </summary>
    public abstract class UnityEventBase
    {
        internal readonly List<(Object target, string method, object arg)> persistent = new List<(Object, string, object)>();
        protected void InvokePersistent()
        {
            foreach (var (target, method, arg) in persistent.ToArray())
            {
                var m = target.GetType().GetMethod(method);
                m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { System.Convert.ChangeType(arg, m.GetParameters()[0].ParameterType) });
            }
        }
    }
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { InvokePersistent(); foreach (UnityAction c in calls.ToArray()) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        /// <summary>
        /// The generic Invoke skips persistent calls here, unlike UnityEvent.Invoke above and
        /// unlike Unity, which runs them too.
        /// </summary>
        public void Invoke(T0 arg) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg); }
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public GameObject pointerPress { get; set; }
    }
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void Start() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public RectTransform rectTransform => (RectTransform)transform;
        public bool raycastTarget { get; set; } = true;
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum OriginHorizontal { Left, Right }
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;
        [SerializeField] Type m_Type;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
        public Type type { get => m_Type; set => m_Type = value; }
        public FillMethod fillMethod { get; set; }
        public int fillOrigin { get; set; }
        public bool preserveAspect { get; set; }
        /// <summary>
        /// Does nothing here, unlike Unity, which resizes the RectTransform to the sprite's pixel
        /// size.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class RawImage : MaskableGraphic { public Texture texture { get; set; } }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get; set; }
        /// <summary>
        /// Estimated as character count times font size here, unlike Unity, which measures the text
        /// with its font.
        /// </summary>
        public float preferredWidth => m_Text.Length * m_FontSize;
        public float preferredHeight => m_FontSize;
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Graphic m_TargetGraphic;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public Graphic targetGraphic { get => m_TargetGraphic ?? GetComponent<Graphic>(); set => m_TargetGraphic = value; }
        public Image image { get => targetGraphic as Image; set => m_TargetGraphic = value; }
        public SpriteState spriteState { get; set; }
        public bool IsInteractable() { return m_Interactable && enabled; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable() && isActiveAndEnabled) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn { get => m_IsOn; set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); } }
        /// <summary>
        /// Toggles even when the object is inactive here, unlike Unity, which also requires the
        /// toggle to be active.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        public class OnChangeEvent : UnityEvent<string> { }
        public enum ContentType { Standard, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin }
        [SerializeField] string m_Text = "";
        [SerializeField] Text m_TextComponent;
        /// <summary>
        /// The setter here neither truncates to characterLimit nor validates by contentType, unlike
        /// Unity's InputField.
        /// </summary>
        public string text { get => m_Text; set { value = value ?? ""; if (m_Text == value) return; m_Text = value; if (m_TextComponent != null) m_TextComponent.text = value; onValueChanged.Invoke(value); } }
        public Text textComponent { get => m_TextComponent; set => m_TextComponent = value; }
        public Graphic placeholder { get; set; }
        public int characterLimit { get; set; }
        public ContentType contentType { get; set; }
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal;
        [SerializeField] bool m_Vertical = true;
        public RectTransform content { get => m_Content; set => m_Content = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public Vector2 normalizedPosition { get; set; }
        public float verticalNormalizedPosition { get; set; } = 1;
        public float horizontalNormalizedPosition { get; set; }
        public Vector2 velocity { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public RectTransform viewport { get; set; }
        public void StopMovement() { velocity = Vector2.zero; }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null) return;
            Vector2 d = eventData.delta;
            // Content moves by the raw delta with no bounds or elasticity, and listeners get the
            // anchored position, unlike Unity, which passes normalizedPosition; dragging does not
            // update the normalized properties here.
            content.anchoredPosition += new Vector2(horizontal ? d.x : 0, vertical ? d.y : 0);
            onValueChanged.Invoke(content.anchoredPosition);
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    /// <summary>
    /// Layout groups and ContentSizeFitter here arrange and size nothing, unlike Unity's.
    /// </summary>
    public class LayoutGroup : UIBehaviour { }
    public class GridLayoutGroup : LayoutGroup { public Vector2 cellSize { get; set; } public Vector2 spacing { get; set; } }
    public class HorizontalLayoutGroup : LayoutGroup { }
    public class VerticalLayoutGroup : LayoutGroup { }
    public class ContentSizeFitter : UIBehaviour { }

    public static class LayoutRebuilder
    {
        /// <summary>
        /// Empty here, unlike Unity, which recalculates the layout under layoutRoot at once.
        /// </summary>
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode { get; set; }
        public ScreenMatchMode screenMatchMode { get; set; }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public float matchWidthOrHeight { get; set; }
    }

    public class GraphicRaycaster : UIBehaviour { }
}
