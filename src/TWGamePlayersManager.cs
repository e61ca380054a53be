/*
 * Extends the base players manager for this mode. Each override runs the base behaviour first,
 * then forwards the event to the matching PlayerInfo_TW component when one exists.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class TWGamePlayersManager : PKGamePlayersManager
{
    void Start()
    {

    }
    void Update()
    {

    }
    public override void InitPlayers(Player[] players)
    {
        base.InitPlayers(players);
        foreach (Transform item in playerTFs)
        {
            // Entries without a PlayerInfo_TW component are skipped by the null-conditional call.
            item.GetComponent<PlayerInfo_TW>()?.Init();
        }
    }

    public override void PlayerPropretiesUpdate(string id, string propretie, string value)
    {
        base.PlayerPropretiesUpdate(id, propretie, value);
        var player = GetPlayerInfo<PlayerInfo_TW>(id);
        if (player != null)
        {
            player.UpdateProperties(propretie, value);
        }
    }
    public override void PlayerLeftRoom(string userid)
    {
        base.PlayerLeftRoom(userid);
        var player = GetPlayerInfo<PlayerInfo_TW>(userid);
        if (player != null)
        {
            player.LeaveRoom();
        }
    }
}
