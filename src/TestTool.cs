/*
 * Test behaviour: a countdown shown as minutes and seconds that an RPC can reset, and a button
 * that sends the local nickname and actor number to every client. Each client appends the data it
 * receives and shows the whole list.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Photon.Realtime;
using ExitGames.Client.Photon;

public class Test1 : MonoBehaviour
{
    public float num_Time;
    public Text t_time;
    public Button Rest;
    float c_num_time
    {
        get
        {
            return num_Time;
        }
        set
        {
            num_Time = value;
            if (t_time == null)
            {
                // Finds the text under TimeBar the first time the value is set.
                t_time = GameObject.Find("TimeBar").GetComponentInChildren<Text>();
            }
            // Formats whole seconds as mm:ss, so 125 becomes "02:05".
            t_time.text = ((int)num_Time / 60).ToString("00") + ":" + ((int)num_Time % 60).ToString("00");
        }
    }


    PhotonView vie;
    private void Awake()
    {
        vie = PhotonView.Get(GetComponent<PhotonView>());
    }
    private void Update()
    {
        if (c_num_time > 0)
        {
            c_num_time -= Time.deltaTime;
        }
    }

    [PunRPC]
    void RestTime(int num)
    {
        c_num_time = num;
    }
    public void Onclick()
    {
        TEstData data = new TEstData();
        data.name = PhotonNetwork.LocalPlayer.NickName;
        data.id = PhotonNetwork.LocalPlayer.ActorNumber;
        // The RPC goes to every client, including this one, with the local player's data as JSON.
        vie.RPC("ShowData", RpcTarget.All, JsonUtility.ToJson(data));
    }
    public Text ShowText;
    List<TEstData> datas = new List<TEstData>();
    [PunRPC]
    void ShowData(string data)
    {
        var m_data = JsonUtility.FromJson<TEstData>(data);
        datas.Add(m_data);
        string str = "";
        for (int i = 0; i < datas.Count; i++)
        {
            str += datas[i].name + "\n";
            str += datas[i].id + "\n";
        }

        ShowText.text = str;
    }
}
[SerializeField]
public class TEstData
{
    public string name;
    public int id;
}
