/*
 * Drives the room-creation panel for a PK game. It gathers a room name, a player count, a set of
 * selected books and the question types to include, and enables the create button only when all of
 * them are valid. Each input's listener recomputes createBtn.interactable from the same four
 * conditions, reading the book count from PKManager and the mode check from IsSetGameModule. The
 * units panel and the selected-books window report changes through delegates registered in
 * InitEvent, and this class keeps their displays and the book labels in step. The mode toggles are
 * rebuilt on every enable from PKManager.currentGameType, which the game-type buttons set.
 */
using System;
using DevelopEngine;
using DevionGames.UIWidgets;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;
namespace HotUpdateScript.Scripts.HotUpdateScript.PK
{
    public class PKGameCreatRoomCtrl : MonoBehaviour
    {
        public Button Btn_Small;
        public Button Btn_Centre;
        public Button Btn_Heigh;
        public InputField roomPlayerCountInputField;
        public InputField roomNameInputField;
        public Button createBtn;
        public Toggle wordToggle;
        public Toggle paragraphToggle;
        public Toggle dialogueToggle;
        public BooksPanelCtrl booksPanelCtrl;             //显示书籍的Panel
        public UnitsPanelCtrl unitsPanelCtrl;             //显示单元的Panel
        public Text selectBookCountText;
        public Text selectBookText;
        public SelectBooks_Window bookWindow;
        /// <summary>
        /// Last value parsed from the player count field. It keeps an out-of-range number such as 7
        /// and becomes 0 when parsing fails, so check isOkPlayerCount before relying on it.
        /// </summary>
        private int playerNum;
        /// <summary>
        /// True only while the player count field holds an integer from 2 to 6. Every create-button
        /// check requires it.
        /// </summary>
        private bool isOkPlayerCount;
        private int bookLimit;
    
        /// <summary>
        /// Setting the range pushes it to booksPanelCtrl before logging. Values 1, 2 and 3 log the
        /// primary, junior and selected ranges, and any other value logs the same as 1.
        /// </summary>
        public int BookLimit
        {
            get { return bookLimit; }
            set
            {
                bookLimit = value;
                // 传给子集
                booksPanelCtrl.ChangeBookLimit(bookLimit);
                switch (bookLimit)
                {
                    case 1:
                        Debug.Log("选择课本范围：小学");
                        break;
                    case 2:
                        Debug.Log("选择课本范围：初中");
                        break;
                    case 3:
                        Debug.Log("选择课本范围：精选");
                        break;
                    default:
                        Debug.Log("选择课本范围：小学");
                        break;
                }
            }
        }
    
        /// <summary>
        /// The toggles are rebuilt on each enable so they follow whatever game type PKManager holds
        /// at that moment.
        /// </summary>
        void OnEnable()
        {
            SetGameModuleTogglesEvent();
        }
    
        // Start is called before the first frame update
        void Start()
        {
            InitEvent();
            SetBookCountText();
        }
        /// <summary>
        /// 初始化单元选择按钮事件
        /// </summary>
        public void InitEvent()
        {
            // Starts from a locked state: the player count must be re-entered and the room name is
            // cleared below, so createBtn stays off until the listeners see valid input.
            isOkPlayerCount = false;
            createBtn.interactable = false;
            SetRoomNameInputFieldEvent();
            SetUnitsPanelDelegate();
            SetBookWindowDelegate();
            SetRoomPlayerCountInputFieldEvent();
        }
        //设置房间名输入框为 空 且注册监听事件
        private void SetRoomNameInputFieldEvent()
        {
            roomNameInputField.text = "";
            // Clearing listeners first keeps repeated InitEvent calls from stacking duplicate
            // handlers.
            roomNameInputField.onEndEdit.RemoveAllListeners();
            roomNameInputField.onEndEdit.AddListener((str) =>
            {
                // Because of Trim, a name made only of spaces counts as empty. The other three
                // conditions must also hold.
                createBtn.interactable = str.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && isOkPlayerCount && IsSetGameModule();
            });
        }
        private void SetRoomPlayerCountInputFieldEvent()
        {
            roomPlayerCountInputField.onEndEdit.RemoveAllListeners();
            roomPlayerCountInputField.onEndEdit.AddListener((str) =>
            {
                // Example: "3" parses and falls in the 2 to 6 range, so isOkPlayerCount becomes
                // true. "1", "7" or "abc" all disable the button.
                if (int.TryParse(str,out playerNum))
                {
                    // 创建遍历限制
                    if (playerNum>1 && playerNum<=6)
                    {
                        isOkPlayerCount = true;
                        // isOkPlayerCount is already true here, so only the other three conditions
                        // decide the button.
                        createBtn.interactable = roomNameInputField.text.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && IsSetGameModule();
                    }
                    else
                    {
                        createBtn.interactable = false;
                        isOkPlayerCount = false;
                    }
                }
                else
                {
                    createBtn.interactable = false;
                    isOkPlayerCount = false;
                }
            });
        }

        private void SetUnitsPanelDelegate()
        {
            // Called from UnitsPanelCtrl when it closes, with the number of books now selected.
            // That count replaces GetSelectBookCount in the button check, and an open
            // selected-books window is rebuilt to show the change. With a null unitsPanelCtrl no
            // callback is registered.
            unitsPanelCtrl?.SetDelegate((count) => {
                createBtn.interactable = count > 0 && roomNameInputField.text.Trim() != "" && isOkPlayerCount && IsSetGameModule();
                selectBookCountText.text = "已选择课本：" + count;
                selectBookText.text = PKManager.Instance.GetSelectContent();
                booksPanelCtrl.ResfreshSelectBook();
                if (bookWindow.gameObject.activeSelf)
                {
                    bookWindow.Init();//有刷新
                }
            });
        }
        private void SetBookWindowDelegate()
        {
            // Runs after a book is deleted in the selected-books window. The labels and book panel
            // are updated, and an open units panel re-reads which units PKManager still holds.
            bookWindow?.SetDelegate(() =>
            {
                SetBookCountText();
                booksPanelCtrl.ResfreshSelectBook();
                if (unitsPanelCtrl.gameObject.activeSelf)
                {
                    unitsPanelCtrl.Refresh();
                }
                createBtn.interactable = roomNameInputField.text.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && isOkPlayerCount && IsSetGameModule();
            });
        }
        private void SetBookCountText()
        {
            selectBookCountText.text = "已选择课本：" + PKManager.Instance.GetSelectBookCount();
            selectBookText.text = PKManager.Instance.GetSelectContent();
        }
        private void SetGameModuleTogglesEvent()
        {
            // All three toggles are hidden first, so only the ones the game type allows are shown
            // again.
            wordToggle.gameObject.SetActive(false);
            paragraphToggle.gameObject.SetActive(false);
            dialogueToggle.gameObject.SetActive(false);
            switch (PKManager.Instance.currentGameType)
            {
                // For PK Car and Missile Defense only the word toggle is offered. The paragraph
                // and dialogue flags in PKManager are forced off, so flags left on from another
                // game type are cleared.
                case "PK Car":
                    wordToggle.gameObject.SetActive(true);
                    PKManager.Instance.IsHave_Paragraph = false;
                    PKManager.Instance.IsHave_Dialogue = false;
                    break;
                case "Missile Defense":
                    wordToggle.gameObject.SetActive(true);
                    PKManager.Instance.IsHave_Paragraph = false;
                    PKManager.Instance.IsHave_Dialogue = false;
                    break;
                default:
                    wordToggle.gameObject.SetActive(true);
                    paragraphToggle.gameObject.SetActive(true);
                    dialogueToggle.gameObject.SetActive(true);
                    break;
            }
            // isOn is set while the previous enable's listeners are still attached. On a later
            // enable, a changed value may run those listeners, which write the same value back and
            // recompute createBtn.
            wordToggle.isOn = PKManager.Instance.IsHave_Word;
            paragraphToggle.isOn = PKManager.Instance.IsHave_Paragraph;
            dialogueToggle.isOn = PKManager.Instance.IsHave_Dialogue;
            wordToggle.onValueChanged.RemoveAllListeners();
            paragraphToggle.onValueChanged.RemoveAllListeners();
            dialogueToggle.onValueChanged.RemoveAllListeners();
            // Each toggle writes its flag to PKManager and then re-checks all create conditions,
            // since switching a toggle off can leave no question type chosen.
            wordToggle.onValueChanged.AddListener((b) => {
                PKManager.Instance.IsHave_Word = b;
                createBtn.interactable = roomNameInputField.text.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && isOkPlayerCount && IsSetGameModule();
            });
            paragraphToggle.onValueChanged.AddListener((b) => {
                PKManager.Instance.IsHave_Paragraph = b;
                createBtn.interactable = roomNameInputField.text.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && isOkPlayerCount && IsSetGameModule();
            });
            dialogueToggle.onValueChanged.AddListener((b) => {
                PKManager.Instance.IsHave_Dialogue = b;
                createBtn.interactable = roomNameInputField.text.Trim() != "" && PKManager.Instance.GetSelectBookCount() > 0 && isOkPlayerCount && IsSetGameModule();
            });
        }
        /// <summary>
        /// 判断游戏模式是否选好了
        /// </summary>
        /// <returns></returns>
        private bool IsSetGameModule()
        {
            // Reads the toggles, not the PKManager flags. For PK Car and Missile Defense the word
            // toggle must be on. For any other type at least one of the three must be on, so word
            // off with dialogue on still returns true.
            switch (PKManager.Instance.currentGameType)
            {
                case "PK Car":
                    return wordToggle.isOn;
                case "Missile Defense":
                    return wordToggle.isOn;
                default:
                    if (!wordToggle.isOn && !paragraphToggle.isOn && !dialogueToggle.isOn)
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }
        public void OnCreateButtonClicked()
        {
        }
        public int GetPlayerNum()
        {
            return playerNum;
        }
        public string GetRoomName()
        {
            // Returned without trimming, unlike the checks that enable createBtn.
            return roomNameInputField.text;
        }
        /// <summary>
        /// 设置课本范围，小学，初中，精选
        /// </summary>
        /// <param name="limit"></param>
        public void OnBookLimitButtonClicked(int limit)
        {
            // Goes through the BookLimit setter so booksPanelCtrl is updated and the range is
            // logged.
            BookLimit = limit;
        }
        public void ShowSelectBooksWindow()
        {
            // Init runs after Show so the window rebuilds its list from PKManager's current
            // selection each time it opens.
            bookWindow.GetComponent<UIWidget>().Show();
            bookWindow.Init();
        }
    }
}
