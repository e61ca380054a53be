/*
 * A game-type entry. Clicking it stores gameName as PKManager.currentGameType, which the
 * room-creation panel uses to pick its question-type toggles. Its join button stays disabled from
 * Start until OnConnected is called.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon.Realtime;
using Photon.Pun;
namespace HotUpdateScript.Scripts.HotUpdateScript.PK
{
    public class PKGameGameTypeItem : MonoBehaviour
    {
        //单选框选择后会赋值给PKManager中的GameName
        [SerializeField]
        private string gameName;
        public Button joinRoomButton;
        public RankBar rank;
        void Start()
        {
            joinRoomButton.interactable = false;

        }

        // Update is called once per frame
        void Update()
        {

        }
        public void OnButtonClicked()
        {
            UnityEngine.Debug.Log("选择游戏：" + gameName);
            PKManager.Instance.currentGameType = gameName;
        }
        /// <summary>
        /// 连接服务器被调用
        /// </summary>
        public void OnConnected()
        {
            joinRoomButton.interactable = true;
        }
        public void OnRankButtonClick()
        {
            // Opens the team ranking filtered to this entry's gameName.
            rank.RankInit(PKRankType.Team, gameName);
        }
    }
}
