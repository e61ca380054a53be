using UnityEngine;

public class PKGameRoomCtrl : MonoBehaviour
{
    /// <summary>
    /// Keys for room custom properties, shared with the lobby and room list.
    /// </summary>
    public static string ROOM_HOSTER_ACCOUNT_KEY = "ACCOUNT";
    public static string ROOM_HOSTER_USERNAME_KEY = "USERNAME";
    public static string ROOM_PLAYEIDS = "PLAYEIDS";
    public static string ROOM_STATUS = "ROOM_STATUS";   
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
