using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TMPro.Examples
{
    /// <summary>
    /// Makes the &lt;link&gt; parts of a TextMesh Pro text clickable: a click on a link calls
    /// onTextClicked(link id, link text, click position) on examinationCtrl when set, else on the
    /// nearest object above that has it, else on the scene's game module.
    /// </summary>
    public class TMP_TextSelector_B : MonoBehaviour, IPointerClickHandler
    {
        /// <summary>
        /// The canvas whose camera converts the click position; the text's own canvas when unset.
        /// </summary>
        public Canvas m_Canvas;
        public ExaminationCtrl examinationCtrl;

        private TMP_Text m_TextMeshPro;
        private Camera m_Camera;
        private int m_selectedLink = -1;

        /// <summary>
        /// Takes the text and its camera afresh, after the text has been rebuilt.
        /// </summary>
        public void Init()
        {
            m_TextMeshPro = GetComponent<TMP_Text>();
            m_TextMeshPro.raycastTarget = true;
            Canvas canvas = m_Canvas != null ? m_Canvas : GetComponentInParent<Canvas>();
            m_Camera = canvas == null || canvas.renderMode == RenderMode.ScreenSpaceOverlay ? null : canvas.worldCamera;
            m_selectedLink = -1;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (m_TextMeshPro == null)
                Init();
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(m_TextMeshPro, eventData.position, m_Camera);
            if (linkIndex == -1)
                return;
            m_selectedLink = linkIndex;
            TMP_LinkInfo linkInfo = m_TextMeshPro.textInfo.linkInfo[linkIndex];
            SendLink(linkInfo.GetLinkID(), linkInfo.GetLinkText(), eventData.position);
        }

        void SendLink(string id, string text, Vector3 position)
        {
            if (examinationCtrl != null)
            {
                examinationCtrl.onTextClicked(id, text, position);
                return;
            }
            object[] args = { id, text, position };
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (MonoBehaviour behaviour in t.GetComponents<MonoBehaviour>())
                {
                    MethodInfo method = behaviour.GetType().GetMethod("onTextClicked",
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                        new[] { typeof(string), typeof(string), typeof(Vector3) }, null);
                    if (method != null)
                    {
                        method.Invoke(behaviour, args);
                        return;
                    }
                }
            }
            GameModule.uiUtility?.onTextClicked(id, text, position);
        }
    }
}
