/*
 * Only the master client creates the networked GameManager, and it creates it as a room object.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;

public class Test2 : PKGameManager_Base
{
    private void Awake()
    {
        if (PhotonNetwork.IsMasterClient)
        {
            PhotonNetwork.InstantiateRoomObject("GameManager", Vector3.zero, Quaternion.identity);
        }
    }
}
