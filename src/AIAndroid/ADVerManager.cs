using UnityEngine;

namespace AIAndroid
{
    /// <summary>
    /// The Android build's version manager that the update notice can hold; the desktop version
    /// check does not use it.
    /// </summary>
    public class ADVerManager : MonoBehaviour
    {
    }
}
