/*
 * Singleton-derived holder for a video url and name; it has no behaviour.
 */
using UnityEngine;

public class VideoManager : Singleton<VideoManager>
{
    public string url;
    public string name;
}
