using Photon.Realtime;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// One row on the result screen showing a player's rank, avatar, name and score.
/// </summary>
public class PKGameResultItemCtrl : MonoBehaviour
{
    public Text orderText;

    public RawImage rawImage;

    public Text nameText;

    public Text scoreText;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// order is 1-based rank; orderText and scoreText are optional on the prefab, but rawImage and
    /// nameText must be assigned.
    /// </summary>
    public void Init(Player player,int order)
    {
        if (orderText != null)
            orderText.text = order.ToString();

        rawImage.texture = GetPortrait(player.CustomProperties[Constants.PLAYER_AVATAR].ToString());


        if (scoreText != null)
            scoreText.text = player.CustomProperties[Constants.PLAYER_SCORE].ToString();

        nameText.text = player.CustomProperties[Constants.PLAYER_USERNAME].ToString();
    }

    //获取头像信息
    public Texture GetPortrait(string url)
    {
        // An empty or blank avatar URL leaves the image without a texture instead of issuing a
        // request.
        if (url.Trim() == "")
            return null;
        WWW www = new WWW(url);
        // Busy-waits on the main thread until the download finishes, so the frame blocks for the
        // whole request.
        while (true)
        {
            if (www.isDone)
            {
                // On error the failure is logged and null is returned.
                if (www.error != null)
                {
                    LogManager.WebLog(www.url, null, www.error);
                }
                else
                {
                    return www.texture;
                }
                break;
            }
        }
        return null;
    }

}
