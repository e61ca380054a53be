/*
 * Keeps a local list of lobby rooms, merges each incoming room list into it, and rebuilds one
 * clickable row per room of the game type currently chosen in PKManager. InitRooms runs the full
 * path: merge the entries into the store, destroy every row built before, group the stored rooms
 * by their TYPE property, then clone the row template for the chosen type. RefreshRooms repeats
 * the last three steps without merging. The grouping map and the map of built rows are shared
 * state rebuilt on each pass, and each row's click handler can join its room through Photon.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 加入游戏界面房间创建控制器
/// </summary>
public class PKGameJoinRoomCtrl : MonoBehaviour
{
    /// <summary>
    /// Row template; each clone is created under the same parent as the template.
    /// </summary>
    public Transform roomPrefab;   // 对战房间预制
    /// <summary>
    /// On the first InitRooms call this becomes the passed list object itself; later calls merge
    /// their entries into it by name.
    /// </summary>
    private List<RoomInfo> rooms;                                 // 所有房间
    /// <summary>
    /// Rebuilt by SortByType: the TYPE property value mapped to the non-removed rooms of that type,
    /// in store order.
    /// </summary>
    private Dictionary<string, List<RoomInfo>> roomListType;             // 使用房间类型索引房间

    //房间游戏类型
    public Text GameName;

    /// <summary>
    /// The title is hidden each time the panel is enabled; InitRooms fills it in and shows it
    /// again.
    /// </summary>
    private void OnEnable()
    {
        GameName.gameObject.SetActive(false);
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// 创建出所有房间
    /// </summary>
    public void InitRooms(List<RoomInfo> roomList)
    {
        // Later calls leave the store as it is and only merge the new entries into it through
        // OnRoomChange.
        if (rooms == null)
        {
            rooms = roomList;
        }
        Debug.Log("大厅房间总数：" + roomList.Count);
        // The merge runs before SortByType so the grouping reflects the additions, updates and
        // removals in this list.
        OnRoomChange(roomList);
        // Old rows are destroyed before new ones are built; without this each call would stack a
        // second set of rows for the same rooms.
        DeleteAllRoomObjs();
        SortByType();
        InitRoomsByType(PKManager.Instance.currentGameType);
        // Sets the title for the three known game types; any other type leaves the title text as
        // it was, but it is still shown below.
        switch (PKManager.Instance.currentGameType)
        {
            case "PK Car":
                GameName.text = "单词卡丁车";
                if(typeRoomObjs.ContainsKey("PK Car"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["PK Car"].Count);
                }
                break;
            case "Trade War":
                GameName.text = "贸易大亨";
                if (typeRoomObjs.ContainsKey("Trade War"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["Trade War"].Count);
                }
                break;
            case "Missile Defense":
                GameName.text = "导弹保卫战";
                if (typeRoomObjs.ContainsKey("Missile Defense"))
                {
                    Debug.Log("单词卡丁车房间总数：" + typeRoomObjs["Missile Defense"].Count);
                }
                break;
        }
        GameName.gameObject.SetActive(true);

    }
    /// <summary>
    /// 刷新房间列表
    /// </summary>
    public void RefreshRooms()
    {
        // Rebuilds rows from the stored rooms without merging new data; with no store or an empty
        // one it returns before destroying anything, so rows already shown stay.
        if (rooms == null || rooms.Count == 0)
        {
            return;
        }
        DeleteAllRoomObjs();
        SortByType();
        InitRoomsByType(PKManager.Instance.currentGameType);
    }
    /// <summary>
    /// Built rows keyed by game type, so DeleteAllRoomObjs can destroy the rows of every type, not
    /// just the one shown.
    /// </summary>
    private Dictionary<string, List<GameObject>> typeRoomObjs = new Dictionary<string, List<GameObject>>();
    /// <summary>
    /// 删除所有房间游戏对象
    /// </summary>
    private void DeleteAllRoomObjs()
    {
        // The map is recreated if it is null; there is then nothing to destroy.
        if (typeRoomObjs == null)
        {
            typeRoomObjs = new Dictionary<string, List<GameObject>>();
            return;
        }
        foreach (var typeRoom in typeRoomObjs)
        {
            for (int i = 0; i < typeRoom.Value.Count; i++)
            {
                Destroy(typeRoom.Value[i]);
            }
            // Lists are emptied but their keys kept, so InitRoomsByType appends to the existing
            // list on the next build.
            typeRoom.Value.Clear();
        }
    }
    /// <summary>
    /// 应对房间改动
    /// </summary>
    /// <param name="roomList">房间</param>
    private void OnRoomChange(List<RoomInfo> roomList)
    {
        // Each entry is a removal (RemovedFromList set), an update to a room already stored, or a
        // new room; an entry for a stored room without the flag replaces the stored one instead of
        // being added twice.
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].RemovedFromList)
            {
                RemoveRoom(roomList[i]);
                Debug.Log("删除房间");
            }
            else
            {
                if (!ChangeRoomProperties(roomList[i]))
                {
                    AddRoom(roomList[i]);
                    Debug.Log("添加房间");
                }
            }
        }
    }
    /// <summary>
    /// 添加新房间
    /// </summary>
    /// <param name="room">新房间</param>
    private void AddRoom(RoomInfo room)
    {
        // An entry the store already holds is not added again.
        if (!rooms.Contains(room))
            rooms.Add(room);
    }
    /// <summary>
    /// 房间属性改变，但没有关闭
    /// </summary>
    /// <param name="roomInfo">属性改变的房间</param>
    private bool ChangeRoomProperties(RoomInfo roomInfo)
    {
        // Replaces the first stored room whose name ends with the incoming name and returns true,
        // which tells OnRoomChange not to add it; false means no match, so the room counts as new.
        for (int i = 0; i < rooms.Count; i++)
        {
            if (rooms[i].Name.EndsWith(roomInfo.Name))
            {
                rooms[i] = roomInfo;
                Debug.Log("改变房间属性");
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 移除本地房间数据
    /// </summary>
    /// <param name="room">要移除的房间</param>
    private void RemoveRoom(RoomInfo room)
    {
        // The loop keeps the last stored room with an exactly equal name and removes only that one
        // after the loop, since changing a List inside its own foreach throws; no match leaves the
        // store unchanged.
        if (rooms.Count > 0)
        {
            RoomInfo target = null;
            foreach (RoomInfo r in rooms)
            {
                if (r.Name.Equals(room.Name))
                {
                    target = r;
                }
            }
            if(target!=null)
            {
                rooms.Remove(target);
            }
        }
    }
    /// <summary>
    /// 按类型排序
    /// </summary>
    private void SortByType()
    {
        // The old grouping is cleared even when no room is left, so no row of a closed room is rebuilt.
        roomListType?.Clear();
        if (rooms != null && rooms.Count > 0)
        {
            foreach (var room in rooms)
            {
                // Rooms flagged as removed stay out of the grouping, so no row is built for them.
                if (room.RemovedFromList)
                {
                    Debug.Log("房间：" + room.Name + " 已经被移除");
                    continue;
                }
                // The TYPE property's string value is the grouping key; it must equal PKManager's
                // currentGameType for the room's row to appear.
                string type = room.CustomProperties["TYPE"].ToString();
                Debug.Log("----------------------房间：" + room.Name + "----------------------------游戏类型：" + type);
                // The map is created lazily, on the first room that passes the filter.
                if (roomListType == null)
                {
                    roomListType = new Dictionary<string, List<RoomInfo>>();
                }
                if (roomListType.ContainsKey(type))
                {
                    roomListType[type].Add(room);
                }
                else
                {
                    roomListType.Add(type, new List<RoomInfo>() { room });
                }
            }
        }
    }
    /// <summary>
    /// 创建所选游戏类型下的房间
    /// </summary>
    /// <param name="type"></param>
    private void InitRoomsByType(string type)
    {
        Debug.Log("type: " + type);
        // A null, empty or whitespace-only type builds no rows.
        if (type == null || type.Trim() == "")
        {
            return;
        }
        if (roomListType == null)
        {
            roomListType = new Dictionary<string, List<RoomInfo>>();
        }
        if (roomListType.ContainsKey(type))
        {
            foreach (RoomInfo roomInfo in roomListType[type])
            {
                // Row numbers are 1-based positions in the type's list: three PK Car rooms are
                // numbered 1, 2 and 3.
                GameObject roomObj = CreateRoomObj(roomInfo, roomListType[type].IndexOf(roomInfo) + 1);
                if (!typeRoomObjs.ContainsKey(type))
                {
                    typeRoomObjs.Add(type, new List<GameObject>());
                }
                typeRoomObjs[type].Add(roomObj);
            }
        }
    }
    /// <summary>
    /// 创建房间模型
    /// </summary>
    /// <param name="roomInfo"></param>
    /// <param name="index"></param>
    /// <returns></returns>
    private GameObject CreateRoomObj(RoomInfo roomInfo, int index)
    {
        // The clone's texts, dots and button are found by child path under Data and filled from
        // the room's properties.
        Transform roomTF = Instantiate(roomPrefab, roomPrefab.parent);
        roomTF.Find("Data/num").GetComponent<TextMeshProUGUI>().text = index.ToString();
        // Only the text before the first underscore is shown when the name has one: Alice_1024
        // shows Alice, Room shows Room; the join below still uses the full name.
        roomTF.Find("Data/roomName").GetComponent<TextMeshProUGUI>().text = roomInfo.Name.Split('_').Length>1? roomInfo.Name.Split('_')[0]:roomInfo.Name;
        roomTF.Find("Data/masterName").GetComponent<TextMeshProUGUI>().text = roomInfo.CustomProperties["USERNAME"].ToString();
        // Occupancy as current/maximum, e.g. 2/4.
        roomTF.Find("Data/PresonNum").GetComponent<TextMeshProUGUI>().text = roomInfo.PlayerCount + "/" + roomInfo.MaxPlayers;
        // ROOM_STATUS is stored as an integer and cast to the status enum here.
        GameManager.RoomStatus status = (GameManager.RoomStatus)int.Parse(roomInfo.CustomProperties[PKGameHallCtrl.ROOM_STATUS].ToString());

        // Default dot: green while waiting, red while creating, neither for other statuses; the
        // block below can override it.
        roomTF.Find("Data/state/green").gameObject.SetActive(status == GameManager.RoomStatus.CREATE_OK);
        roomTF.Find("Data/state/red").gameObject.SetActive(status == GameManager.RoomStatus.CREATING);

        switch (status)
        {
            case GameManager.RoomStatus.CREATING:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "正在创建...";
                break;
            case GameManager.RoomStatus.CREATE_OK:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "等待中";
                break;
            case GameManager.RoomStatus.START_GAME:
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = "游戏中";
                break;
        }
        // For waiting or running rooms the start and end flags refine the display: a full room
        // shows red and reads as full before start, running while in play and ended once over; a
        // room with free seats shows green and waiting until start, then red.
        if (status == GameManager.RoomStatus.CREATE_OK || status == GameManager.RoomStatus.START_GAME)
        {
            bool isStart = bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString());
            bool isEnd = bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISEND].ToString());
            
            if (roomInfo.PlayerCount == roomInfo.MaxPlayers)
            {
                roomTF.Find("Data/state/green").gameObject.SetActive(false);
                roomTF.Find("Data/state/red").gameObject.SetActive(true);
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = (!isStart ? "已满员"
                    : isEnd ? "游戏已经结束" : "游戏中");
            }
            else
            {
                roomTF.Find("Data/state/green").gameObject.SetActive(!isStart);
                roomTF.Find("Data/state/red").gameObject.SetActive(isStart);
                roomTF.Find("Data/StateText").GetComponent<TextMeshProUGUI>().text = (isStart ? (isEnd ? "游戏已经结束" : "游戏中") : "等待中");
            }
        }

        // A started room gets a disabled button and no handler; otherwise listeners added in code
        // earlier are removed and one join handler is attached.
        if (bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString()))
        {
            roomTF.GetComponent<Button>().interactable = false;
        }
        else
        {
            roomTF.GetComponent<Button>().onClick.RemoveAllListeners();
            roomTF.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The handler uses the status and RoomInfo captured when the row was built, so it
                // only acts on rooms that were waiting then, and it rechecks the seat count and
                // start flag before joining.
                if(status == GameManager.RoomStatus.CREATE_OK)
                {
                    if (roomInfo.PlayerCount == roomInfo.MaxPlayers)
                    {
                        Debug.Log("该人数已满，不能进入");
                        return;
                    }
                    if (bool.Parse(roomInfo.CustomProperties[Constants.GAME_ISSTART].ToString()))
                    {
                        Debug.Log("游戏已开始，不可进入");
                        return;
                    }
                    Debug.Log("进入房间：" + roomInfo.Name);
                    // Disabling the button first stops a second click from sending another join
                    // request.
                    roomTF.GetComponent<Button>().interactable = false;
                    PKGameHallCtrl.Hall.SetPlayerProperties();
                    PhotonNetwork.JoinRoom(roomInfo.Name);
                }
            });
        }
        // The clone is activated last, once every text, dot and handler is set.
        roomTF.gameObject.SetActive(true);
        return roomTF.gameObject;
    }
}
