/*
 * Panel for one area during a loot round. The SetData overloads fill the flag, names, loot count
 * and score, either from TWData or from a TWArea. StartAnswer runs the timed lead-in to the
 * question. StartRecord starts a countdown that Update advances every frame until RecordStop tells
 * TWGame that recording is over. Nowarea is shared by these methods and cleared by Close.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TWLootBar : MonoBehaviour
{
    public Image Area_flag;
    public TextMeshProUGUI Area_name;
    public TextMeshProUGUI Area_Cname;
    public TextMeshProUGUI Title_que;
    public TextMeshProUGUI Nowscore;
    public TextMeshProUGUI lootNum;
    public Image RecordIng;
    public TextMeshProUGUI RecordReady;
    public Button RecordBtn;
    public int _ID;
    public TWArea Nowarea;
    float RecordTime;
    float MicTime;
    bool IsRecord;
    public GameObject StartBar;
    void Update()
    {
        RecordUpdate();
    }

    public void SetData(int id)
    {
        Area_flag.sprite = TWData.GetFlage(id);
        Area_name.text = TWData.Getdata(id).name;
        Area_Cname.text = TWData.Getdata(id).Cname;
        _ID = id;

    }
    public void SetLootData(int num)
    {
        lootNum.text = num.ToString();
    }
    public void SetData(int id, string que, int score, int lootNum)
    {
        SetData(id);
        SetLootData(lootNum);
        Title_que.text = que;
        Nowscore.text = score.ToString();

    }
    public void SetData(TWArea area)
    {
        Nowarea = area;
        // An area keeps the first question it gets; only an area without one takes the next
        // question from TWTool's rotating queue.
        if (Nowarea.Que == null)
        {
            Nowarea.Que = TWTool.Get.GetQue();
        }
        UpdateData();

    }
    public void UpdateData()
    {
        SetData(Nowarea.ID);
        SetLootData(Nowarea.GetLootNum());
        Nowscore.text = Nowarea.GetScore().ToString();
    }
    public void UpdateLoot()
    {
        if (Nowarea != null)
        {
            Debug.Log("ID:" + Nowarea.ID + ":抢夺人数----->" + Nowarea.GetLootNum());
            SetLootData(Nowarea.GetLootNum());
        }
    }

    public void Show()
    {
        // Plays the clip for the shown area name, then shows the bar with the record button
        // disabled until StartRecord enables it.
        TWAudio.Get.PlayAudio(Area_name.text);
        gameObject.SetActive(true);
        RecordIng.gameObject.SetActive(true);
        RecordBtn.interactable = false;
        Title_que.text = "等待其他玩家...";
        Title_que.gameObject.SetActive(true);

    }
    public void WaitShow()
    {
        Title_que.text = "等待其他玩家...";
        RecordIng.gameObject.SetActive(false);
    }
    public void Close()
    {
        Nowarea = null;
        gameObject.SetActive(false);
    }
    public void StartRecord(int time)
    {
        RecordBtn.interactable = true;
        IsRecord = true;
        RecordTime = time;
        MicTime = time;
        RecordIng.fillAmount = 1;
    }

    void RecordUpdate()
    {
        if (IsRecord)
        {
            RecordTime -= Time.deltaTime;
            // Fill shows the share of time elapsed: for time 5, after 2 s RecordTime is 3 and fill
            // is (5-3)/5 = 0.4.
            RecordIng.fillAmount = (MicTime - RecordTime) / MicTime;
            // Stops once the remaining time drops below zero, which also turns the record button
            // off.
            if (RecordTime < 0)
            {
                RecordStop();
            }
        }
    }
    void RecordStop()
    {
        IsRecord = false;
        TWGame.Get.RecordStop();
        RecordIng.gameObject.SetActive(false);
        RecordBtn.interactable = false;

    }
    public void SetReady(string num)
    {
        RecordReady.text = num;
    }
    /// <summary>
    /// Coroutine: with no area set it falls back to the local team's weakest area. It shows the
    /// start bar for 1 s, waits 0.5 s and shows question part 1. It then counts 3, 2, 1 at
    /// one-second steps, clears the count and runs the callback, about 4.5 s in all.
    /// </summary>
    public IEnumerator StartAnswer(System.Action action = null)
    {
        if (Nowarea == null)
        {
            Debug.LogError("区域为空！");
            SetData(TWTool.Get.GetRandomArea());
        }
        Title_que.gameObject.SetActive(false);

        StartBar.SetActive(true);
        yield return new WaitForSeconds(1);
        StartBar.SetActive(false);
        yield return new WaitForSeconds(.5f);
        Title_que.text = Nowarea.Que[1];
        Title_que.gameObject.SetActive(true);
        TWAudio.Get.StartAnswer();
        for (int i = 3; i > 0; i--)
        {
            SetReady(i.ToString());
            yield return new WaitForSeconds(1);
        }
        SetReady("");
        action?.Invoke();
    }


}
