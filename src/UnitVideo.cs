//================unity自带================//
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.EventSystems; //事件系统  
using UnityEngine.UI;
//================自定义================//
public class UnitVideo : MonoBehaviour
{
    public VideoClip      videoToPlay;  //加载的视频源
    public VideoPlayer    player;       //视频播放器
    public GameObject     maskImage;
    public GameObject     playButton;

    RawImage rawImage;                 //用于将获取到的视频流输出到UI界面上
     
    void Start ()
    {
        rawImage = GetComponent<RawImage>();
    }

    /// <summary>
    /// Each frame this copies the player's texture to the RawImage and syncs the overlays with the
    /// play state; it does nothing until the player has a texture.
    /// </summary>
    void Update()
    {
        if(player.texture == null)return;
        rawImage.texture = player.texture;
        if(player.isPlaying){
            if(maskImage != null){
                maskImage.SetActive(false);
            }
            if(playButton != null){
                playButton.SetActive(false);
            }

        }else{
            if(maskImage != null){
                maskImage?.SetActive(true);
            }
            if(playButton != null){
                playButton?.SetActive(true);
            }
        }

    }

    /// <summary>
    /// Calling Play then Pause leaves the player paused, so the next Update shows the mask and
    /// button again.
    /// </summary>
    public void Step(){
        player.Play();
        player.Pause();
    }
    /// <summary>
    /// A clip that is currently playing is stopped first, then the clip is loaded by path from a
    /// Resources folder.
    /// </summary>
    public void LoadClip(string pClipname)
    {
        if(player.isPlaying){
            player.Stop();
        }
        var vClipname = pClipname;
        //Resources下获得视频文件
        player.clip = Resources.Load(vClipname) as VideoClip;
        // Play then Pause starts the player on the new clip and leaves it paused until PlayVideo
        // or PlayPauseVideo runs.
        player.Play();
        player.Pause();
    }

    //获取加载本地视频的尺寸
    public Vector2 GetClipSize(){
        // Reads the assigned clip, so this throws if no clip has been loaded yet.
        return new Vector2(player.clip.width,player.clip.height);
    }

    public void PlayVideo(){
        player.Play();
        if(maskImage != null){
            maskImage.SetActive(false);
        }
        if(playButton != null){
            playButton.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles between playing and paused, and sets the overlays at once rather than waiting for
    /// Update.
    /// </summary>
    public void PlayPauseVideo(){
        if(player.isPlaying){
            player.Pause();
            if(maskImage != null){
                maskImage.SetActive(true);
            }
            if(playButton != null){
                playButton.SetActive(true);
            }
        }else{
            player.Play();
            if(maskImage != null){
                maskImage.SetActive(false);
            }
            if(playButton != null){
                playButton.SetActive(false);
            }
        }

    }
    public void StopVideo(){
        player.Stop();
    }
}
