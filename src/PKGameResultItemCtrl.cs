using System.Collections;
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
        StartCoroutine(LoadPortrait(url));
        return null;
    }

    /// <summary>
    /// Downloads the portrait without blocking the frame and shows it once it arrives; on error the
    /// failure is logged and the image keeps no texture.
    /// </summary>
    private IEnumerator LoadPortrait(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            LogManager.WebLog(www.url, null, www.error);
            yield break;
        }
        rawImage.texture = www.texture;
    }

}
