/*
 * A pooled question missile. SetData places it at a launcher, moves it into the animation area and
 * starts it falling at its team's shared speed. If it passes local y -1100 unanswered, Close
 * reports the miss to MDGameManager before Final. After SetWin it waits 0.5 s and then calls
 * Final. Final spawns an explosion and returns the object to the pool. It then shows the level's
 * score popup, or for a miss asks MDGameManager to remove the record. Clearing static IsGame halts
 * and hides every missile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MDmissile : MonoBehaviour
{
    #region 参数
    public Text Que, Right;
    public GameObject WinBar;
    public GameObject Player;
    public RawImage HeadIcon;
    public GameObject Select;
    private Dictionary<string ,GameObject> Select_id=new Dictionary<string, GameObject>();

    public MDTeam state;
    public bool isRight;
    public string Id;
    /// <summary>
    /// Must be assigned before any click, since the listener invokes it without a null check.
    /// </summary>
    public static Action<string, string> ClickAction;

    private bool isrun;
    private float s;
    private float speed
    {
        get
        {
            if (state == MDTeam.Blue)
            { return speed_blue; }
            else
            {
                return speed_red;
            }
        }
    }
    /// <summary>
    /// Static, so every missile of a team shares one speed; each BspeedInit or RspeedInit call
    /// lowers it by 0.3 (10 → 9.7 → 9.4).
    /// </summary>
    public static float speed_blue = 10;
    public static float speed_red = 10;
    #endregion

    public static bool IsGame=true;
    public static float speed_add = 0.3f;
    public static void GameOver()
    {
        IsGame= false;
    }
    private void Start()
    {
        // Only missiles of the local player's team are clickable; the others also stop blocking
        // raycasts.
        if (state != MDData.Team)
        {
            transform.GetComponent<Button>().onClick.RemoveAllListeners();
            transform.GetComponent<Image>().raycastTarget = false;
        }
        else
        transform.GetComponent<Button>().onClick.AddListener(()=>
        {
            Select.SetActive(true);
            ClickAction(Que.text, Id);
        });
    }
    public void AnswerOver()
    {
        Select.SetActive(false);
    }
    public void SetData(string id, string que,Transform bron)
    {
        Id= id;
        // Zeroing localPosition under the launcher puts the missile on it; the later SetParent
        // keeps that world position.
        transform.SetParent(bron);//先到发射器位置
        Que.text= que;
        Right.text= que;
        transform.localPosition = Vector3.zero;
        WinBar.SetActive(false);
        isRight= false;
        s = 0;

        // After the first SetParent, three levels up is the launcher's grandparent.
        transform.SetParent(transform.parent.parent.parent);//转到动画区
        gameObject.SetActive(true);
        isrun = true;
    }
    public void SetWin(Texture2D Icon=null)
    {
        if (Icon != null)
        {
            HeadIcon.texture = Icon;
        }
        WinBar.SetActive(true);
        isRight = true;
        SelectInit();
    }
    private void Update()
    {
        if (isrun && IsGame)
        {
            if (!isRight)
            {
                // Moves along its own down axis, so a rotated parent changes the visible
                // direction.
                transform.Translate(Vector3.down * speed * Time.deltaTime,Space.Self) ;
                if (transform.localPosition.y < -1100)
                {
                    isrun = false;
                    Close();
                }
            }
            else
            {
                s += Time.deltaTime;
                if (s >= 0.5f)
                {
                    isrun = false;
                    Final();
                }
            }
        }
        // Runs even when isrun is false, so every active missile hides once the game ends.
        if (!IsGame) { gameObject.SetActive(false); }
    }
    private void Close()
    {
        SelectInit();
        MDGameManager.Get.Close(state);
        Final();
    }
    private void Final()
    {
        //对象回收
        MDTools.Get.GetBoom(transform.position);
        MDTools.Get.RecycleMs(Id,state, gameObject);
        if (isRight )
        {
            MDTools.Get.GetSAni(transform).SetWin(MDTools.Get._score.GetLv(state));
        }
        else//Remove
        {
            MDGameManager.Get.RemoveRc(state.GetHashCode().ToString(),Id);
        }

        gameObject.SetActive(false);
    }
    public static void BspeedInit()
    {
        speed_blue -= speed_add;
    }
    public static void RspeedInit()
    {
        speed_red -= speed_add;
    }
    #region 瞄准
    public void SetSelect(string id)
    {
        // Always takes the child at index 0 and then moves it last, so successive selections cycle
        // through the markers under Player.
        var player = Player.transform.GetChild(0);
        player.gameObject.SetActive(true);
        player.GetComponentInChildren<RawImage>().texture= MDTools.Get.GetHead(id);
        // Re-selecting with the same id replaces that id's entry with the newly shown marker.
        if (Select_id.ContainsKey(id))Select_id.Remove(id);
        Select_id.Add(id, player.gameObject);
        player.SetAsLastSibling();
    }
    public void CancelSelect(string id)
    {
        if (Select_id.ContainsKey(id))
        {
            Select_id[id].gameObject.SetActive(false);
            Select_id.Remove(id);
        }
    }
    private void SelectInit()
    {
        Select_id.Clear();
        for (int i = 0; i < Player.transform.childCount; i++)
        {
            Player.transform.GetChild(i).gameObject.SetActive(false);
        }
    }
    #endregion
}
