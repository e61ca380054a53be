/*
 * Shows a pre-game loading panel with one avatar card per room player and flips each card as that
 * player reports ready. Init clones the team templates, fills in names and icons and sets isload.
 * Update then polls each player's status every frame until every card has flipped. Close plays the
 * exit animation and hands control to a callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Photon.Pun;
using UnityEngine.Events;
using System;

public class Loading : MonoBehaviour
{

    /// <summary>
    /// Cards still waiting for status 4, keyed by UserId. Entries are removed once flipped, so an
    /// empty dictionary means every tracked player is ready.
    /// </summary>
    private Dictionary<string, Transform> _Head = new Dictionary<string, Transform>();
    public Dictionary<string, Texture2D> _Icon = new Dictionary<string, Texture2D>();
    public Transform Team1;
    public Transform Team2;
    public GameObject Ani;
    public GameObject Quit;

    private bool isload;

    public void Init()
    {
        for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
        {
            // Group 1 goes under Team1 and every other group under Team2. The first child of each
            // container is the card template, cloned into the same parent. A repeated UserId would
            // make Add throw.
            if (int.Parse(PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_GROUP].ToString()) == 1)
            {
                _Head.Add(PhotonNetwork.PlayerList[i].UserId, Instantiate(Team1.GetChild(0).gameObject, Team1).transform);
            }
            else
            {
                _Head.Add(PhotonNetwork.PlayerList[i].UserId, Instantiate(Team2.GetChild(0).gameObject, Team2).transform);
            }
            _Icon.Add(PhotonNetwork.PlayerList[i].UserId, WebTools.GetHeadTexture(PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_AVATAR].ToString()));
            _Head[PhotonNetwork.PlayerList[i].UserId].GetChild(2).GetComponentInChildren<TextMeshProUGUI>(true).text = PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_USERNAME].ToString();
        }

        // Clones copy the template's active state, so each one is switched on here and given its
        // icon.
        foreach (var item in _Head)
        {
            item.Value.gameObject.SetActive(true);
            item.Value.GetComponentInChildren<RawImage>().texture = _Icon[item.Key];
        }

        isload = true;
    }
    public void SetBtn(UnityAction action)
    {

        // Clearing first keeps exactly one quit action attached, however often SetBtn is called.
        Quit.transform.GetChild(1).GetComponent<Button>().onClick.RemoveAllListeners();
        Quit.transform.GetChild(1).GetComponent<Button>().onClick.AddListener(action);
    }
    private void Update()
    {
       
            // Each ready player hides child 1, shows child 2 and leaves _Head, so it is handled
            // only once. Polling stops when the last card flips.
            if (isload)
            {
                for (int i = 0; i < PhotonNetwork.PlayerList.Length; i++)
                {
                    if (int.Parse(PhotonNetwork.PlayerList[i].CustomProperties[Constants.PLAYER_STATUS].ToString()) == 4 && _Head.ContainsKey(PhotonNetwork.PlayerList[i].UserId))
                    {
                        _Head[PhotonNetwork.PlayerList[i].UserId].GetChild(1).gameObject.SetActive(false);
                        _Head[PhotonNetwork.PlayerList[i].UserId].GetChild(2).gameObject.SetActive(true);
                        _Head.Remove(PhotonNetwork.PlayerList[i].UserId);
                        if (_Head.Count == 0)
                        {
                            isload = false;
                        }
                    }
                }
            }
        
    }
    public IEnumerator Close(Action action = null)
    {
        Quit.SetActive(false);
        Ani.SetActive(true);
        yield return new WaitForSeconds(2);
        gameObject.SetActive(false);
        action?.Invoke();
    }
}
