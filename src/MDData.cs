/*
 * Holds the local player's team in a static field: group property 1 means Blue and anything else
 * Red. DataInit must run before Team or TheTeam is used.
 */
using UnityEngine;
using Photon.Pun;
public class MDData
{
    static public MDTeam Team;
    static public void DataInit()
    {
        if (int.Parse(PhotonNetwork.LocalPlayer.CustomProperties[Constants.PLAYER_GROUP].ToString()) == 1)
        {
            Team = MDTeam.Blue;
        }
        else
        {
            Team = MDTeam.Red;
        }
    }

    static public bool TheTeam(MDTeam team)
    {
        if (team == Team)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

}
