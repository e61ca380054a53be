using UnityEngine;

public class UpdatePanel : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
    /// <summary>
    /// Runs on every show, not just the first one, so the circle returns to MAIN each time.
    /// </summary>
    private void OnEnable()
    {
        CircleMamager.Get.ChangeCircle(CircleType.MAIN);
    }
}
