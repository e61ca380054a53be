/*
 * Drives the team-match lobby panel, where each seat is a clone of a per-group template and is
 * tracked both in a flat list and in lists keyed by group. InitPlayers builds the empty seats.
 * AddPlayer fills the first free seat in the player's group from Photon custom properties, and
 * PlayerChangeStatus rewrites the seat label. ChangeGroup moves a player by destroying the seat,
 * adding an empty one in the new group and re-adding the player. Seats are found by actor number
 * through PlayerInfo, so a seat only counts as a player's after PlayerInfo.Init has run.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameManager;
using UnityEngine.UI;
using Photon.Realtime;

public class PKMatch_TeamMatchCtrl : MonoBehaviour
{
    /// <summary>
    /// Every live seat in creation order; AddPlayer scans seats in this order to pick the first
    /// free one.
    /// </summary>
    public List<Transform> players = new List<Transform>();
    /// <summary>
    /// Seats per group number; a group stays a key even after all its seats are removed, and
    /// GetGroupCount counts these keys.
    /// </summary>
    public Dictionary<int, List<Transform>> groupPlayers = new Dictionary<int, List<Transform>>();
    public Texture2D defaultTexture;
    /// <summary>
    /// One template per group, indexed by group number; each template's parent also holds a
    /// changeGroup child.
    /// </summary>
    public Transform[] playerPrefabs;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// 初始化玩家栏
    /// </summary>
    /// <param name="playerCount"></param>
    /// <param name="groupCount"></param>
    public void InitPlayers(int playerCount, int groupCount)
    {
        Debug.Log("------------------InitPlayers()-----------------" + playerCount);
        //先清除所有
        if (players.Count > 0)
        {
            for (int i = 0; i < players.Count; i++)
            {
                Destroy(players[i].gameObject);
            }
            players.Clear();
        }
        groupPlayers.Clear();

        // Needs a template for every group; with too few it stops after clearing and leaves no
        // seats.
        if (playerPrefabs.Length < groupCount)
        {
            return;
        }
        //初始化
        for (int i = 1; i <= playerCount; i++)
        {
            // Seat i goes to group i mod groupCount, so groups start at 1 and wrap: with 4 players
            // and 2 groups the seats go to groups 1, 0, 1, 0.
            int group = i % groupCount;
            // Cloned under the template's parent, so the seat appears in that group's layout next
            // to the template.
            Transform playerTf = Instantiate(playerPrefabs[group], playerPrefabs[group].parent);
            playerTf.gameObject.SetActive(true);
            playerTf.Find("Text/Name").GetComponent<Text>().text = "等待加入...";
            playerTf.GetComponent<PlayerInfo>().SetGroup(group);

            if (!groupPlayers.ContainsKey(group))
            {
                groupPlayers.Add(group, new List<Transform>());
            }
            groupPlayers[group].Add(playerTf);
            players.Add(playerTf);
        }

        // Templates are hidden once cloned, and each group's changeGroup button is moved after the
        // new seats and stays hidden until SetChangeGroupButton shows it.
        for (int i = 0; i < playerPrefabs.Length; i++)
        {
            playerPrefabs[i].gameObject.SetActive(false);
            playerPrefabs[i].parent.Find("changeGroup").SetAsLastSibling();
            playerPrefabs[i].parent.Find("changeGroup").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 新加玩家栏
    /// </summary>
    /// <param name="group"></param>
    private void AddInitPlayer(int group)
    {
        // Adds one empty seat to the given group, the same way InitPlayers builds each seat.
        Transform playerTf = Instantiate(playerPrefabs[group], playerPrefabs[group].parent);
        playerTf.gameObject.SetActive(true);
        playerTf.Find("Text/Name").GetComponent<Text>().text = "等待加入...";
        playerTf.GetComponent<PlayerInfo>().SetGroup(group);

        if (!groupPlayers.ContainsKey(group))
        {
            groupPlayers.Add(group, new List<Transform>());
        }
        groupPlayers[group].Add(playerTf);
        players.Add(playerTf);
    }

    /// <summary>
    /// 玩家进入房间
    /// </summary>
    /// <param name="player"></param>
    public void AddPlayer(Player player)
    {
        // The group comes from the PLAYER_GROUP custom property. With -1 the player takes the
        // first free seat of any group; any other value only takes a free seat of that group. If
        // no seat matches, nothing changes.
        int playerGroup = int.Parse(player.CustomProperties[Constants.PLAYER_GROUP].ToString());
        foreach (var item in players)
        {
            if (item.GetComponent<PlayerInfo>().GetPlayer() == null)
            {
                Debug.Log("item.GetComponent<PlayerInfo>().GetPlayer()== null");
                if (playerGroup != -1)
                {
                    if (playerGroup != item.GetComponent<PlayerInfo>().GetGroup())
                    {
                        continue;
                    }
                    item.GetComponent<PlayerInfo>().Init(player);
                    item.Find("Text/Name").GetComponent<Text>().text = item.GetComponent<PlayerInfo>().GetName();
                    // Runs after Init so that GetPlayerTf can find this seat by actor number and
                    // add the status suffix to the name.
                    PlayerChangeStatus((PlayerStatus)int.Parse(player.CustomProperties[Constants.PLAYER_STATUS].ToString()), player);
                    (item.Find("Icon/MasterClientImage")).gameObject.SetActive(player.IsMasterClient);
                    item.Find("Icon/Icon Background/Icon Background/Icon").GetComponent<RawImage>().texture = item.GetComponent<PlayerInfo>().GetHeadTexture();
                    return;
                }
                else
                {
                    item.GetComponent<PlayerInfo>().Init(player);
                    item.Find("Text/Name").GetComponent<Text>().text = item.GetComponent<PlayerInfo>().GetName();
                    PlayerChangeStatus((PlayerStatus)int.Parse(player.CustomProperties[Constants.PLAYER_STATUS].ToString()), player);
                    (item.Find("Icon/MasterClientImage")).gameObject.SetActive(player.IsMasterClient);
                    item.Find("Icon/Icon Background/Icon Background/Icon").GetComponent<RawImage>().texture = item.GetComponent<PlayerInfo>().GetHeadTexture();
                    return;
                }
            }
        }
    }

    /// <summary>
    /// 设置切组按钮
    /// </summary>
    /// <param name="group"></param>
    public void SetChangeGroupButton( int group)
    {
        for (int i = 0; i < playerPrefabs.Length; i++)
        {
            playerPrefabs[i].parent.Find("changeGroup").SetAsLastSibling();
            // Only the given group's button is shown; a group with no template hides all of them.
            playerPrefabs[i].parent.Find("changeGroup").gameObject.SetActive(i == group);
        }
    }

    /// <summary>
    /// 获取玩家的组别
    /// </summary>
    /// <param name="player"></param>
    /// <returns></returns>
    public int GetPlayerGroup(Player player) {
        int group = -1;
        // -1 means the player holds no seat.
        if (GetPlayerTf(player) == null)
        {
            return group;
        }
        group = GetPlayerTf(player).GetComponent<PlayerInfo>().GetGroup();
        return group;
    }

    /// <summary>
    /// 玩家状态改变
    /// </summary>
    /// <param name="playerStatus"></param>
    /// <param name="player"></param>
    public void PlayerChangeStatus(PlayerStatus playerStatus, Player player)
    {
        Transform target = GetPlayerTf(player);
        if (target == null)
        {
            return;
        }
        // Statuses other than these four leave the label unchanged; OFFLINE also empties the seat
        // through PlayerQuit, which at once replaces the offline label with the waiting text.
        switch (playerStatus)
        {
            case PlayerStatus.ONLINE:
                target.Find("Text/Name").GetComponent<Text>().text = player.CustomProperties[Constants.PLAYER_USERNAME].ToString()+"(在线)";
                break;
            case PlayerStatus.OFFLINE:
                target.Find("Text/Name").GetComponent<Text>().text = player.CustomProperties[Constants.PLAYER_USERNAME].ToString() + "(离线)";
                PlayerQuit(target);
                break;
            case PlayerStatus.READY:
                target.Find("Text/Name").GetComponent<Text>().text = player.CustomProperties[Constants.PLAYER_USERNAME].ToString() + "(已准备)";
                break;
            case PlayerStatus.NOREADY:
                target.Find("Text/Name").GetComponent<Text>().text = player.CustomProperties[Constants.PLAYER_USERNAME].ToString() + "(未准备)";
                break;
        }
    }

    /// <summary>
    /// 切换房主
    /// </summary>
    /// <param name="newMasterClient"></param>
    public void ChangeMasterClient(Player newMasterClient) {
        Debug.Log("---切换房主：" + newMasterClient.CustomProperties[Constants.PLAYER_USERNAME]);
        Transform target = GetPlayerTf(newMasterClient);
        Debug.Log("---切换房主，显示房主图标：" + newMasterClient.CustomProperties[Constants.PLAYER_USERNAME]);
        (target.Find("Icon/MasterClientImage")).gameObject.SetActive(true);
    }

    /// <summary>
    /// 玩家退出
    /// </summary>
    /// <param name="playertf"></param>
    private void PlayerQuit(Transform playertf)
    {
        // Assigning null through _PlayerInfo also resets the cached name, score and portrait, so
        // AddPlayer sees the seat as free again.
        playertf.GetComponent<PlayerInfo>()._PlayerInfo = null;
        (playertf.Find("Icon/MasterClientImage")).gameObject.SetActive(false);
        playertf.Find("Icon/Icon Background/Icon Background/Icon").GetComponent<RawImage>().texture = defaultTexture;
        playertf.Find("Text/Name").GetComponent<Text>().text = "等待加入...";
    }

    /// <summary>
    /// 移除玩家栏
    /// </summary>
    /// <param name="playerInfo"></param>
    public void RemovePlayer(Transform playerInfo) {
        players.Remove(playerInfo);
        if (players.Contains(playerInfo))
        {
            players.Remove(playerInfo);
        }
        // A seat belongs to only one group, so the search stops at the first list holding it.
        foreach (var item in groupPlayers)
        {
            if (item.Value.Contains(playerInfo))
            {
                item.Value.Remove(playerInfo);
                break;
            }
        }
        Destroy(playerInfo.gameObject);
    }

    /// <summary>
    /// 获取组数
    /// </summary>
    /// <returns></returns>
    public int GetGroupCount() {
        return groupPlayers.Count;
    }

    /// <summary>
    /// 切换组别
    /// </summary>
    /// <param name="player"></param>
    /// <param name="oldGroup"></param>
    /// <param name="targetgroup"></param>
    public void ChangeGroup(Player player, int oldGroup, int targetgroup = -1) {
        //如果是本地玩家
        if (player.IsLocal)
        {
            // A local player must pass the target group. For a remote player the old and target
            // groups are computed here instead, moving to the next group and wrapping, so group 1
            // of 2 goes to 0.
            if (targetgroup == -1)
            {
                return;
            }
        }
        else
        {
            oldGroup = GetPlayerGroup(player);
            targetgroup = (oldGroup + 1) % GetGroupCount();
        }
        Transform playerTf = GetPlayerTf(player);
        // The old seat is destroyed and an empty seat is added to the target group. AddPlayer then
        // seats the player by its PLAYER_GROUP property, so that property decides where the player
        // lands.
        RemovePlayer(playerTf);
        AddInitPlayer(targetgroup);
        AddPlayer(player);
    }

    /// <summary>
    /// 获取玩家栏
    /// </summary>
    /// <returns></returns>
    private Transform GetPlayerTf(Player player) {
        Transform target = null;
        foreach (var item in players)
        {
            // IsNullPlayerInfo is true when the seat holds a player, so only occupied seats are
            // compared by actor number; the first match wins, and null means the player has no
            // seat.
            if (item.GetComponent<PlayerInfo>().IsNullPlayerInfo() && item.GetComponent<PlayerInfo>().GetPlayer().ActorNumber == player.ActorNumber)
            {
                target = item;
                break;
            }
        }
        return target;
    }

    /// <summary>
    /// 是否可以切换组别
    /// </summary>
    /// <param name="group"></param>
    /// <returns></returns>
    public bool IsEnableGhangeGroup(int group) {
        int count = 0;
        if (!groupPlayers.ContainsKey(group))
        {
            count = 0;
        }
        else
        {
            foreach (var item in groupPlayers[group])
            {
                if (item.GetComponent<PlayerInfo>().IsNullPlayerInfo())
                {
                    count++;
                }
            }
        }
        // True only when at least two seats of the group are occupied; a group with no seats gives
        // false.
        return count > 1;
    }
}
