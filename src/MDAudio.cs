/*
 * Plays the Right clip on this object's AudioSource, replacing any clip it held; the source is
 * cached in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class MDAudio : MonoBehaviour
{
    private AudioSource manger;
    public AudioClip Right;

    private void Start()
    {
        manger = GetComponent<AudioSource>();
    }
    public void GetRight()
    {
        manger.clip = Right;
        manger.Play();
    }
}
