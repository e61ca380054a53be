using UnityEngine;

namespace Photon.Chat.UtilityScripts
{
    public class EventSystemSpawner : MonoBehaviour
    {
        /// <summary>
        /// if there is no event system in the scene -  it will add one to the scene on game start, otherwise does nothing
        /// </summary>
        void Start()
        {
            // UI input needs an EventSystem. One is added only when the scene has none, so an
            // existing one is not duplicated.
            if (FindObjectOfType<UnityEngine.EventSystems.EventSystem>() == null)
            {
                GameObject eventsystem = new GameObject("EventSystem");
                eventsystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
                eventsystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
            }
        }
    }
}
