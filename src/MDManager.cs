/*
 * Drives the networked match clock. StartGame on the master sends GameInit to all clients,
 * buffered, so late joiners also get it. Each client then runs its own one-second countdown and
 * shows it in TimeBar. When a countdown reaches zero, only the master's GameOver call is sent; it
 * stops the coroutine everywhere.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

public class MDManager : PKGameManager_Base
{
    private static MDManager _instance;

    #region 界面参数
    public Text TimeBar;
    #endregion

    #region 游戏参数
    public int num_Time=300;                 //游戏时间
    public float time_bron_B=6;              //发射器导弹发射间隔

    #endregion

    #region 计算参数
    private int n_time;
    private PhotonView vie;
    #endregion

    private MDManager() { }
    /// <summary>
    /// Set in Awake; null before any instance has awoken.
    /// </summary>
    public static MDManager Get { get => _instance; }
    private int t_game { get => n_time;
        set { n_time=value;
            // Formats as minutes:seconds, e.g. 65 shows "1:05" and 300 shows "5:00".
            TimeBar.text= (n_time/60).ToString()+":"+(n_time%60).ToString("00");
        } }
    private void Awake()
    {
        _instance = this;
        vie = GetComponent<PhotonView>();
    }
    /// <summary>
    /// Sends the delegate's method name as the RPC name, so the target must be a [PunRPC] method on
    /// this same PhotonView. Calls from non-master clients are dropped silently.
    /// </summary>
    private void Rpc(System.Action action, RpcTarget tar= RpcTarget.AllBufferedViaServer, params object[] parameter)
    {
        if (PhotonNetwork.IsMasterClient)vie.RPC(action.Method.Name,tar,parameter);
    }
    private void Rpc(System.Action action, Player player, params object[] parameter)
    {
        if (PhotonNetwork.IsMasterClient) vie.RPC(action.Method.Name, player, parameter);
    }
    public override void StartGame()
    {
        base.StartGame();
        Rpc(GameInit);
    }
    [PunRPC]
    private void GameInit()
    {
        // Started by string so the string-based StopCoroutine in GameOver can find it.
        StartCoroutine("TimeOver");//计时
    }
    IEnumerator TimeOver()
    {
        // The full time shows only until the first decrement, which happens before the first wait,
        // so the display begins ticking at num_Time - 1.
        t_game = num_Time;
        while (t_game > 0)
        {
            t_game--;
            yield return new WaitForSeconds(1);
        }
        Rpc(GameOver);
    }
    [PunRPC]
    private void GameOver()
    {
        StopCoroutine("TimeOver");
    }
    IEnumerator MSBronB()
    {
       yield return 0;
    }


}
