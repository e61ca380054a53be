/*
 * A networked player component that sends a constant true on each serialization tick and logs what
 * it receives. It hides its UI object once the racing game ends, and after a level load it moves
 * itself to a safe spot and spawns its UI.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using static GameManager;
using DG.Tweening;

public class PlayerManager : MonoBehaviourPun, IPunObservable
{
    public static GameObject LocalPlayerInstance;

    [Tooltip("The Player's UI GameObject Prefab")]
    [SerializeField]
    public GameObject PlayerUiPrefab;


    Player player;
   
    #region IPunObservable implementation

    public virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(true);
            
        }
        else
        {
           
            Debug.Log(stream.ReceiveNext());

        }
    }

    #endregion

    public virtual void Start()
    {
    }

    public virtual void Update()
    {
        // Checked every frame; the object referenced by PlayerUiPrefab is the one deactivated.
        if (RacingGameManager.IsEnd)
        {
            PlayerUiPrefab.SetActive(false);
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode loadingMode)
    {
        this.CalledOnLevelWasLoaded(scene.buildIndex);
    }

    void CalledOnLevelWasLoaded(int level)
    {
        // check if we are outside the Arena and if it's the case, spawn around the center of the arena in a safe zone
        if (!Physics.Raycast(transform.position, -Vector3.up, 5f))
        {
            transform.position = new Vector3(0f, 5f, 0f);
        }

        GameObject _uiGo = Instantiate(this.PlayerUiPrefab);  
        // With RequireReceiver, Unity logs an error if nothing on the new UI object handles
        // SetTarget.
        _uiGo.SendMessage("SetTarget", this, SendMessageOptions.RequireReceiver);

    }
      
    protected virtual void AddPlayerProperties() { 
    }

    public virtual void InitOtherPlayerData(Player pl) { 
    }

    public virtual void SetGroup(int group) { 

    }
}
