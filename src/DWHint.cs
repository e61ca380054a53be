/*
 * Hides its object three seconds after it becomes active and, when disabled, runs the shared
 * static ac callback.
 */
using System;
using UnityEngine;
public class DWHint : MonoBehaviour
{
    public static Action ac;
    private void OnEnable()
    {
        s = 3;
    }
    void Update()
    {
        s -= Time.deltaTime;
        if (s <= 0)
        {
            this.gameObject.SetActive(false);
        }
    }
    private void OnDisable()
    {
        if (ac != null)
        {
            ac();
        }
    }
    private float s = 3;

}
