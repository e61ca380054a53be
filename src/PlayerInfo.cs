/*
 * Holds one seat's Photon player together with the name, score and portrait cached from its custom
 * properties, plus virtual hooks that game-specific seats may override. Init copies the name and
 * actor number and starts a portrait download. The download writes the texture later, but only if
 * the seat still holds the same player. Assigning null through _PlayerInfo clears the cache so the
 * seat can be reused.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;
using static GameManager;

public class PlayerInfo : MonoBehaviour
{
    /// <summary>
    /// -1 means no group is assigned yet; SetGroup sets it when a seat is created.
    /// </summary>
    public int group=-1;//组别
    public int actorNum=-1;

    protected Player playerInfo; //玩家信息
    protected bool isHaveHeadImage;
    protected string playerName;
    protected int playerScore;
    protected Texture headTexture;

    // 玩家信息
    public Player _PlayerInfo
    {
        get { return playerInfo; }
        // Only a null assignment clears the cache; Init sets the field directly and keeps the
        // cached values.
        set
        {
            Debug.Log("赋值玩家信息");

            if (value == null)
            {
                Debug.Log("玩家信息为空");
                isHaveHeadImage = false;
                playerName = "";
                playerScore = 0;
                headTexture = null;
            }
            else
            {
                Debug.Log("玩家信息不为空");
            }
            playerInfo = value;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {

    }

    //获取名字
    public virtual string GetName() {
        return playerName;
    }

    //获取头像贴图
    public virtual Texture GetHeadTexture() {
        return headTexture;
    }

    /// <summary>
    /// 最开始的初始化
    /// </summary>
    public virtual void Init() { 
    }


    public virtual void Init( Player player)
    {
        playerInfo = player;
        if (playerInfo != null)
        {
            // A portrait is fetched only while none has loaded yet; the flag turns true only after
            // a download succeeds, so repeated calls before then each start a new download.
            if (playerInfo.CustomProperties[Constants.PLAYER_AVATAR] != null && !isHaveHeadImage)
            {
                // GetPortrait returns the texture held before the download, which is null for a
                // fresh seat; the new one arrives later through ShowHeadTexture.
                headTexture = GetPortrait(playerInfo.CustomProperties[Constants.PLAYER_AVATAR].ToString());
            }
            if (playerInfo.CustomProperties[Constants.PLAYER_USERNAME] != null)
            {
                playerName = playerInfo.CustomProperties[Constants.PLAYER_USERNAME].ToString();
            }
            actorNum = playerInfo.ActorNumber;
        }
    }

    public virtual void ChangeGroup(Player player) {
    }

    public virtual void UpdateProperties(Player player, string propertie)
    {
        Init(player);
    }

    /// <summary>
    /// The property name picks the action: PLAYER_STATUS parses the value as an integer
    /// PlayerStatus, PLAYER_SCORE calls SetScore, and any other name does nothing.
    /// </summary>
    public virtual void UpdateProperties(string propertie, string value) {
        switch (propertie)
        {
            case "PLAYER_STATUS":
                SetStatus((PlayerStatus)(int.Parse(value)));
                break;
            case "PLAYER_SCORE":
                SetScore();
                break;
        }
    }

    public virtual void AllUpdateProperties(Player player) {
        Init(player);
    }

    public virtual void ReJoinRoom(Player player) {

    }

    public virtual void LeaveRoom() { 
    }

    /// <summary>
    /// Only OFFLINE has an effect here, by calling LeaveRoom; the other statuses are left to
    /// overrides.
    /// </summary>
    public virtual void SetStatus( PlayerStatus playerStatus){
        switch (playerStatus)
        {
            case PlayerStatus.ONLINE:
                break;
            case PlayerStatus.OFFLINE:
                LeaveRoom();
                break;
            case PlayerStatus.READY:
                break;
            case PlayerStatus.NOREADY:
                break;
            case PlayerStatus.ENTER:
                break;
        }
    }

    public virtual void SetScore() { 
    }

    public virtual void SetContent(string str) {
    }

    public virtual void SetOrder(int order) 
    {

    }

    public virtual void SetMessageText(string str)
    {
    }

    public virtual void SetGroup(int g) {
        group = g;
    }

    //获取玩家信息是否为null
    public virtual bool IsNullPlayerInfo() {
        // Returns true when a player is held; GetPlayerTf and IsEnableGhangeGroup treat true as an
        // occupied seat.
        return playerInfo != null;
    }

    /// <summary>
    /// This method and GetUserId both read the held player, so call them only while
    /// IsNullPlayerInfo is true.
    /// </summary>
    public virtual int GetActorNum() {
        return playerInfo.ActorNumber;
    }

    public virtual string GetUserId()
    {
        return playerInfo.UserId;
    }
    
    public virtual int GetGroup() {
        return group;
    }

    public virtual int GetScore() {
        return playerScore;
    }

    public virtual Player GetPlayer() {
        return playerInfo;
    }

    public Texture GetPortrait(string url)
    {
        // An empty or whitespace-only address returns null and starts no download.
        if (url.Trim() == "")
        {
            return null;
        }

        
        // The current player is passed in so the coroutine can tell whether the seat changed hands
        // before the download finished.
        StartCoroutine(LoadPortrait(url, playerInfo));
        return headTexture;
    }

    /// <summary>
    /// Downloads the portrait without blocking the frame and shows it once it arrives, unless the
    /// slot has been given to another player meanwhile.
    /// </summary>
    private IEnumerator LoadPortrait(string url, Player owner)
    {
        WWW wwwWeb = new WWW(url);
        yield return wwwWeb;
        // On failure the address and error are logged, and the cached portrait is kept.
        if (wwwWeb.error != null)
        {
            LogManager.WebLog(wwwWeb.url, null, wwwWeb.error);
            yield break;
        }
        if (playerInfo != owner)
        {
            yield break;
        }
        isHaveHeadImage = true;
        headTexture = wwwWeb.texture;
        ShowHeadTexture();
    }

    /// <summary>
    /// Shows the portrait on the match slot's icon; the game's avatars show it on their own image.
    /// </summary>
    protected virtual void ShowHeadTexture()
    {
        Transform icon = transform.Find("Icon/Icon Background/Icon Background/Icon");
        if (icon != null)
        {
            icon.GetComponent<RawImage>().texture = headTexture;
        }
    }

    public virtual PlayerStatus GetPlayerStatu(){
        // Reads the status straight from the PLAYER_STATUS property, which must hold an integer
        // string.
        return (PlayerStatus)int.Parse( playerInfo.CustomProperties["PLAYER_STATUS"].ToString() );
    }
    public virtual void QuitGame() {

    }
}
