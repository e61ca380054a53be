/*
 * Handles scrubbing: pressing pauses the video and seeks to the slider value, and releasing
 * resumes playback only if it had been playing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// 
/// </summary>
public class VideoSlider : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    public VideoTimeTest audioTimeTest;

    bool isPlaying;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (audioTimeTest.isPlaying)
        {
            isPlaying = true;
        }
        else {
            isPlaying = false;
        }
        // Pausing first keeps VideoTimeTest.Update from overwriting the slider while it is
        // dragged.
        audioTimeTest.Pause();
        audioTimeTest.SliderEvent();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isPlaying)
        {
            audioTimeTest.Play();
        }
    }
}
