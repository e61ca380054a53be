using UnityEngine;

namespace Photon.Chat.UtilityScripts
{
    /// <summary>
    /// This component will delete the gameObject it is attached to when the Start() method is called.
    /// </summary>
    public class OnStartDelete : MonoBehaviour
    {
        void Start()
        {
            // Destroy takes effect at the end of the frame, not immediately.
            Destroy(this.gameObject);
        }
    }
}
