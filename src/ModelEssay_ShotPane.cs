/*
 * Empty MonoBehaviour whose Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModelEssay_ShotPane : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
