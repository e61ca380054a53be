/*
 * Shows the linked image while the pointer is over this object, and hides it on exit and whenever
 * the object is enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;

    public class HintButton : MonoBehaviour,IPointerEnterHandler,IPointerExitHandler
    {
        public GameObject image;
        private void OnEnable()
        {
            image.SetActive(false);
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            image.SetActive(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            image.SetActive(false);
        }
    }
