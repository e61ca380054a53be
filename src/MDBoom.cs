/*
 * Hides this effect after two seconds, resets the timer and returns the object to the MDTools
 * pool.
 */
using UnityEngine;

public class MDBoom : MonoBehaviour
{
    public float s = 2;
    private void Update()
    {
        s -= Time.deltaTime;
        if (s <= 0)
        {
            s = 2;
            gameObject.SetActive(false);
            MDTools.Get.RecycleBoom(gameObject);
        }
    }
}
