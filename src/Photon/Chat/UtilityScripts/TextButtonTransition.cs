using UnityEngine;
using UnityEngine.UI;

namespace Photon.Chat.UtilityScripts
{
    /// <summary>
    /// This component works in conjunction with the Unity3D Button component.
    /// When this Text Component is placed on the same GameObject as the Button,
    /// it will change the color of the text during hover/pressed/selected/etc transitions.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class TextButtonTransition : MonoBehaviour, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler
    {
        private Text _text;
        public Selectable Selectable;


        public Color NormalColor = Color.white;
        public Color HoverColor = Color.black;


        public void Awake()
        {
            _text = GetComponent<Text>();

        }

        /// <summary>
        /// Text returns to the normal colour on enable and disable, so it cannot stay in the hover
        /// colour after being hidden while hovered.
        /// </summary>
        public void OnEnable()
        {
            _text.color = NormalColor;
        }

        public void OnDisable()
        {
            _text.color = NormalColor;
        }

        public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData)
        {
            // With no Selectable assigned, the hover colour always applies. A non-interactable one
            // leaves the colour unchanged.
            if (Selectable == null || Selectable.IsInteractable())
            {
                _text.color = this.HoverColor;
            }
        }

        public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (Selectable == null || Selectable.IsInteractable())
            {
                _text.color = this.NormalColor;
            }
        }
    }
}
