/*
 * Runs a chat-style lesson scene. On start it sets up the chat list view over the shared message
 * store in AIChatDataMgr, picks an action list asset for the current unit, and runs that list from
 * the index held in global integer variable 2. The action list then calls the public methods in
 * the AC Calls region. These add messages, pictures or emoji to the store and refresh the view,
 * show or hide the voice module, and write results into global variables the action list reads
 * next. Several of them set the paused global variable to false once their work is done.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AC;
using SuperScrollView;
using DG.Tweening;

namespace AILayer
{
    /// <summary>
    /// Extends GameBase's Start, Callback and onWinGame. onWinGame replaces the base win handling
    /// with an ending action list, and onWinGame2 still reaches the base version.
    /// </summary>
    public class AIChat : GameBase
    {
        /// <summary>
        /// Run by RunNextNode and RunMainLoop. CustomSceneSwitch overwrites any inspector value
        /// before the first run in Start.
        /// </summary>
        public ActionListAsset actionList;
        public ActionList ipaActionList;
        /// <summary>
        /// Its options receive the shuffled labels from SetWordChoiceLabels, one option per choice,
        /// so it needs at least as many options as choices.
        /// </summary>
        public Conversation fourSelector;
        public GameObject checkButton;
        public RectTransform chatPanelRect;
        public VoiceModuleFull voiceModuleFull;
        public LoopListView2 mLoopListView;
        /// <summary>
        /// Pairs copied from Constants.ipaChart in Start.
        /// </summary>
        private List<KeyValuePair<string, string>> dictList;

        /// <summary>
        /// RectTransform of the list view, taken in Start after the view is initialised;
        /// ResizeChatView changes its height.
        /// </summary>
        private RectTransform chatRect;
        /// <summary>
        /// Makes RefreshScrollView call InitListView only once; later calls only update the item
        /// count.
        /// </summary>
        private bool scrollviewInited = false;

        /// <summary>
        /// Answer word and its position after shuffling, from the last SetWordChoiceLabels call;
        /// onChoiceSelected compares the selected index against correctAnswerId.
        /// </summary>
        private string correctAnswer;
        private int correctAnswerId;

        private static AIChat instance;
        /// <summary>
        /// Finds the scene's AIChat on first access and caches it. If none exists it returns null
        /// and searches again on the next access.
        /// </summary>
        public static AIChat Get
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<AIChat>();
                }

                return instance;
            }
        }

        /// <summary>
        /// The order matters: RefreshScrollView must initialise the list view before
        /// MovePanelToItemIndex is called, and CustomSceneSwitch must choose actionList before
        /// RunNextNode runs it.
        /// </summary>
        public override void Start()
        {
            base.Start();

            checkButton.SetActive(false);

            gameTopBar.SetTitle(Data.bookWordData_AIMS.units[Data.gameData.unitindex].unitname);

            this.RefreshScrollView();

            chatRect = mLoopListView.GetComponent<RectTransform>();
            // Scrolls to the end of the message list, where the newest entry is.
            mLoopListView.MovePanelToItemIndex(AIChatDataMgr.TotalItemCount, 0);

            this.dictList = Constants.ipaChart.ToList();

            this.CustomSceneSwitch();
            this.StartGame();
            this.RunNextNode();
        }

        /// <summary>
        /// Picks the action list from the first three characters of the unit's scene name, matched
        /// case-sensitively, so "Ipa01" gets the default list. For example, courseid 7 and scene
        /// name "BBC05" load pathClassesRes + "7/" + pathActionListRes + "BBC05".
        /// </summary>
        void CustomSceneSwitch()
        {
            string scene = "";
            if (Data.bookWordData_AIMS.units[Data.gameData.unitindex].scenename != null && Data.bookWordData_AIMS.units[Data.gameData.unitindex].scenename.Length >= 3)
            {
                // Only the first three characters choose the folder, so "ipa12" and "ipa" both
                // load from IPA01; a scene name shorter than three characters uses the default
                // list.
                scene = Data.bookWordData_AIMS.units[Data.gameData.unitindex].scenename.Substring(0, 3);
            }

            switch (scene)
            {
                case "BBC":
                    string str = Constants.pathClassesRes + Data.courseObj.courseid + "/" + Constants.pathActionListRes + Data.bookWordData_AIMS.units[Data.gameData.unitindex].scenename;
                    Debug.Log("BBC Loaded:" + str);
                    actionList = Resources.Load(str) as ActionListAsset;
                    break;
                case "ipa":
                    actionList = Resources.Load(Constants.pathClassesRes + "IPA01/" + Constants.pathActionListRes + Data.bookWordData_AIMS.units[Data.gameData.unitindex].scenename) as ActionListAsset;
                    break;
                default:
                    actionList = Resources.Load(Constants.pathActionListRes + "MainScene") as ActionListAsset;
                    break;
            }
        }
        /// <summary>
        /// Stops every running action list when this object is disabled and makes the cursor
        /// visible again.
        /// </summary>
        void OnDisable()
        {
            if (KickStarter.actionListManager != null)
            {
                KickStarter.actionListManager.KillAllLists();
            }
            Cursor.visible = true;
        }

        /// <summary>
        /// Adds the latest word grade to hScore before the base callback runs, then tells the voice
        /// module that results have arrived.
        /// </summary>
        public override void Callback()
        {
            hScore += Chivox.WordGrade;
            base.Callback();

            Debug.Log("Callback");
            voiceModuleFull.onResultsReceived();
        }

        #region AC Calls

        /*****************************轻量关卡*******************************/
        public void CallGame(string pGameId, bool isRandom)
        {
            Debug.Log("CallGame" + pGameId + "  " + isRandom);
        }
        /// <summary>
        /// Chooses the text to score and opens the voice module. The text comes from the sent-text
        /// global variable unless useStudentList is set. In that case it is the next word when
        /// loadNext is set, otherwise the current word at wordIdx, or a loaded sentence or
        /// paragraph. The IPA type has no student-list branch, so it keeps the global text.
        /// </summary>
        public void ShowVoiceModule(bool playOnActive, AiEngine.RecordType pType, bool useStudentList, bool isAuto, bool loadNext, bool showText, int pParagraphId, int pSentenceId, string pSoundFilename = "")
        {
            string showText_AllText = GlobalVariables.GetStringValue(Constants.VarSentText, true);

            voiceModuleFull.soundFilename = pSoundFilename;

            if (useStudentList)
            {
                if (pType == AiEngine.RecordType.WORD)
                {
                    if (loadNext)
                    {
                        showText_AllText = LoadNextWord();
                    }
                    else
                    {
                        showText_AllText = Data.gameData.wordlist[wordIdx].word;
                    }
                }
                else if (pType == AiEngine.RecordType.SENTENCE)
                {
                    showText_AllText = LoadWordSentence();
                }
                else if (pType == AiEngine.RecordType.PARAGRAPH)
                {
                    showText_AllText = LoadParagraph(pParagraphId, pSentenceId);
                }
            }

            if (pType == AiEngine.RecordType.WORD)
            {
                voiceModuleFull.LoadWord(showText_AllText);
            }
            else if (pType == AiEngine.RecordType.IPA)
            {
                // The IPA text is turned into its word, and the type is set to WORD before
                // ChangeMode, so the module runs in word mode.
                string word = Tools.GetWordFromIPA(showText_AllText);
                pType = AiEngine.RecordType.WORD;
                voiceModuleFull.LoadWord(word);
            }
            else if (pType == AiEngine.RecordType.SENTENCE)
            {
                voiceModuleFull.LoadSentence(showText_AllText);
            }
            else if (pType == AiEngine.RecordType.PARAGRAPH)
            {
                voiceModuleFull.LoadParagraph(showText_AllText);
            }

            // The module is activated before ChangeMode and PlayModelSound are called on it.
            voiceModuleFull.gameObject.SetActive(true);
            voiceModuleFull.ChangeMode(pType, isAuto, showText, useStudentList);

            if (playOnActive)
            {
                voiceModuleFull.PlayModelSound();
            }
        }
        public void HideVM()
        {
            voiceModuleFull.gameObject.SetActive(false);
        }
        /// <summary>
        /// Sets the chat list height to the panel height minus pObjHeight and keeps the width. For
        /// example, a 1600-high panel and a 400-high object give a 1200-high list. chatRect must
        /// already be set by Start.
        /// </summary>
        private void ResizeChatView(float pObjHeight)
        {
            Vector2 ttSize = new Vector2();
            ttSize.x = chatRect.sizeDelta.x;
            ttSize.y = (chatPanelRect.sizeDelta.y - pObjHeight);
            chatRect.sizeDelta = ttSize;
        }

        /// <summary>
        /// Resumes the action list at the index stored in global integer variable 2; RunMainLoop
        /// instead always starts at index 1.
        /// </summary>
        private void RunNextNode()
        {
            int currentIdx = GlobalVariables.GetIntegerValue(2);
            Debug.Log("IDx" + currentIdx);
            actionList.RunFromIndex(currentIdx);
        }
        public void RunMainLoop()
        {
            this.actionList.RunFromIndex(1);
        }
        /// <summary>
        /// Picks the weakest sound of the last scored word. It takes the lowest-scoring phoneme
        /// that is in cs_ipaChart and scores below wordScoreHigh, stores its data through
        /// SetSingleSoundData and sets the choice id to 1. If nothing qualifies or the list is
        /// empty, the choice id is 0. For example, with ae 40, t 90 and wordScoreHigh 80, ae is
        /// picked. The paused variable is set to false in every case.
        /// </summary>
        public void WeakestIPAforWord()
        {
            List<WordBankData.WordBankObj.CharaObj> tempList = voiceModuleFull.CloneCharaList();

            if (tempList.Count > 0)
            {
                // Because the list is sorted ascending, the first item that passes the test below
                // is the weakest qualifying one.
                tempList = tempList.OrderBy(obj => obj.score).ToList();

                bool hasValue = false;
                foreach (var itm in tempList)
                {
                    if (itm.score < Constants.wordScoreHigh && Constants.cs_ipaChart.ContainsKey(itm.chara))
                    {
                        string key = itm.chara;
                        this.SetSingleSoundData(key);
                        GlobalVariables.SetIntegerValue(Constants.VarChoiceId, 1);
                        hasValue = true;
                        break;
                    }
                    else if (!Constants.cs_ipaChart.ContainsKey(itm.chara))
                    {
                        Debug.Log("<color=red>先声新增音标：" + itm.chara + "    分数：" + itm.score + "</color>");
                    }
                }

                if (!hasValue)
                {
                    GlobalVariables.SetIntegerValue(Constants.VarChoiceId, 0);
                }
            }
            else
            {
                GlobalVariables.SetIntegerValue(Constants.VarChoiceId, 0);
            }

            GlobalVariables.SetBooleanValue(Constants.VarPaused, false);
        }
        /// <summary>
        /// Takes the first entry of Data's weak-IPA list as the choice, posts its icon as a picture
        /// from speaker 1 and refreshes the chat.
        /// </summary>
        public void WeakestIPAOverall()
        {
            List<string> ipas = Data.GetWeakIpaList();

            string imgStr = Constants.pathIpaIconsFromResource + ipas[0];
            Debug.Log(imgStr);

            GlobalVariables.SetStringValue(Constants.VarChoice, ipas[0]);
            AIChatDataMgr.AddPictureOrVideo(1, imgStr, false, false, 0);

            RefreshChatView();
        }
        /// <summary>
        /// Reloads sound data for the code already in the choice variable, such as the one
        /// WeakestIPAOverall stored, then sets the paused variable to false.
        /// </summary>
        public void IPAExplain()
        {
            string ipaCode = GlobalVariables.GetStringValue(Constants.VarChoice);
            SetSingleSoundData(ipaCode);

            GlobalVariables.SetBooleanValue(Constants.VarPaused, false);
        }
        /// <summary>
        /// Loads and starts an action list named after the code in the string parameter variable.
        /// For example, "sh" loads Classes/IPA01/ + pathActionListRes + "IPA/MinimalPairs/MP_sh".
        /// </summary>
        public void MinimalPairs()
        {
            string ipaCode = GlobalVariables.GetStringValue(Constants.VarStrParameter0);
            string str = "Classes/IPA01/" + Constants.pathActionListRes + "IPA/MinimalPairs/MP_" + ipaCode;
            ActionListAsset mpa = Resources.Load(str) as ActionListAsset;
            mpa.Interact();
        }
        /// <summary>
        /// Same as MinimalPairs, but loads from the Sentences folder with a sent_ prefix.
        /// </summary>
        public void IPASentences()
        {
            string ipaCode = GlobalVariables.GetStringValue(Constants.VarStrParameter0);
            string str = "Classes/IPA01/" + Constants.pathActionListRes + "IPA/Sentences/sent_" + ipaCode;
            ActionListAsset mpa = Resources.Load(str) as ActionListAsset;
            mpa.Interact();
        }
        /// <summary>
        /// Publishes the data for one sound. The code goes to the choice variable and string
        /// variable 12, and variables 13 to 19 get icon, audio and two video paths, the example
        /// words and two mouth chart paths. For "ae" the charts are MouthChart_ae1 and
        /// MouthChart_ae2. An unmatched code still sets every path, but the example words stay
        /// blank.
        /// </summary>
        private void SetSingleSoundData(string pIPA)
        {
            string examples = "";
            // Codes are matched exactly and case-sensitively to a set of example words.
            switch (pIPA)
            {
                case "ih":
                    examples = "sit, myth, knit";
                    break;
                case "iy":
                    examples = "key, sea, ceiling";
                    break;
                case "eh":
                    examples = "bed, desk, head";
                    break;
                case "ae":
                    examples = "adult, map, active";
                    break;
                case "ax":
                    examples = "ago, amazing, Saturday";
                    break;
                case "oh":
                    examples = "fox, hot, want";
                    break;
                case "uh":
                    examples = "look, put, woman";
                    break;
                case "ah":
                    examples = "uncle, cup, rough";
                    break;
                case "er":
                    examples = "girl, work, nurse";
                    break;
                case "axr":
                    examples = "writer, teacher, vinegar";
                    break;
                case "ao":
                    examples = "call, warm, ball";
                    break;
                case "uw":
                    examples = "blue, suit, soup";
                    break;
                case "aa":
                    examples = "car, fast, plant";
                    break;
                case "ey":
                    examples = "say, away, pray";
                    break;
                case "ay":
                    examples = "ice, side, white";
                    break;
                case "oy":
                    examples = "oil, soil, noise";
                    break;
                case "aw":
                    examples = "cow, now, vow";
                    break;
                case "ow":
                    examples = "arrow, glow willow";
                    break;
                case "ia":
                    examples = "ear, clear, dear";
                    break;
                case "ea":
                    examples = "bear, wear, pear";
                    break;
                case "ua":
                    examples = "sure, pure, tour";
                    break;
                case "p":
                    examples = "pen, people, please";
                    break;
                case "b":
                    examples = "baby, boy, brown";
                    break;
                case "t":
                    examples = "table, tooth, artist";
                    break;
                case "d":
                    examples = "dad, dog, dark";
                    break;
                case "k":
                    examples = "candle, cake, camera";
                    break;
                case "g":
                    examples = "green, glue, pig";
                    break;
                case "f":
                    examples = "five, fat, elephant";
                    break;
                case "v":
                    examples = "violin, vegetable, love";
                    break;
                case "th":
                    examples = "thin, thread, earthquake";
                    break;
                case "dh":
                    examples = "that, feather, brother";
                    break;
                case "s":
                    examples = "set, face, address";
                    break;
                case "z":
                    examples = "zoo, prize, example";
                    break;
                case "sh":
                    examples = "ship, sharp, wish";
                    break;
                case "zh":
                    examples = "measure, television, usually";
                    break;
                case "ch":
                    examples = "chat, charge, chance";
                    break;
                case "jh":
                    examples = "job, jump, jacket";
                    break;
                case "hh":
                    examples = "hen, hand, horse";
                    break;
                case "m":
                    examples = "mop, stamp, autumn";
                    break;
                case "n":
                    examples = "sun, fan, honest";
                    break;
                case "ng":
                    examples = "king, long, monkey";
                    break;
                case "l":
                    examples = "lamp, flat, clock";
                    break;
                case "r":
                    examples = "ring, rabbit, hour";
                    break;
                case "y":
                    examples = "yes, yellow, yawn";
                    break;
                case "w":
                    examples = "wall, window, quilt";
                    break;

            }

            GlobalVariables.SetStringValue(Constants.VarChoice, pIPA);
            GlobalVariables.SetStringValue(12, pIPA);
            GlobalVariables.SetStringValue(13, "Graphics/IPA/Icons/" + pIPA);
            GlobalVariables.SetStringValue(14, "Audio/IPA/" + pIPA);
            GlobalVariables.SetStringValue(15, "Videos/LiveIPA/" + pIPA);
            GlobalVariables.SetStringValue(16, "Videos/LiveIPAEG/" + pIPA);
            GlobalVariables.SetStringValue(17, examples);
            GlobalVariables.SetStringValue(18, "Graphics/IPA/MouthCharts/MouthChart_" + pIPA + "1");
            GlobalVariables.SetStringValue(19, "Graphics/IPA/MouthCharts/MouthChart_" + pIPA + "2");
        }
        /// <summary>
        /// Appends a text message, then refreshes so the view scrolls to it.
        /// </summary>
        public void LogMessage(int pSpeakerId, string pMessage)
        {
            AIChatDataMgr.AddMessage(pSpeakerId, pMessage);
            RefreshChatView();
        }
        public void LogEmoji(int pSpeakerId, EmojiSet pSet, EmojiExpression pExpression)
        {
            // For set A and expression B the path is pathChatRes + "Emoji_A_B".
            string imgName = Constants.pathChatRes + "Emoji_" + pSet.ToString() + "_" + pExpression.ToString();
            Debug.Log(imgName);

            AIChatDataMgr.AddPictureOrVideo(pSpeakerId, imgName, false, false, 0);
            RefreshChatView();
        }
        /// <summary>
        /// A shared picture uses pPictureId as the full resource path. Any other picture is
        /// resolved inside the current course folder, so courseid 7 and "Img/cat" give
        /// pathClassesRes + "7/Img/cat".
        /// </summary>
        public void LogPicture(int pSpeakerId, string pPictureId, bool isVideo, bool isShared, bool isFrameless = false, int pContentWidth = 0)
        {
            string imgName = "";
            if (isShared)
            {
                imgName = pPictureId;
            }
            else
            {
                imgName = Constants.pathClassesRes + Data.courseObj.courseid + "/" + pPictureId;
            }

            AIChatDataMgr.AddPictureOrVideo(pSpeakerId, imgName, isVideo, isFrameless, pContentWidth);
            RefreshChatView();
        }
        #endregion



        /// <summary>
        /// Builds a word choice from the next word plus the words from GetRandomWords. It shuffles
        /// them, writes them into the selector's option labels and records where the answer landed.
        /// If a distractor equals the answer, correctAnswerId ends at the last match. It must run
        /// before onChoiceSelected.
        /// </summary>
        public void SetWordChoiceLabels()
        {
            this.correctAnswer = this.LoadNextWord();
            List<string> wChoices = GetRandomWords(3, correctAnswer);

            wChoices.Add(this.correctAnswer);

            // Sorting on a random key gives a new order on each call.
            wChoices = wChoices.OrderBy(x => UnityEngine.Random.value).ToList();

            for (int i = 0; i < wChoices.Count; i++)
            {
                string wStr = wChoices[i];
                if (wStr == this.correctAnswer)
                {
                    this.correctAnswerId = i;
                }

                this.fourSelector.options[i].label = wStr;
            }

            foreach (string wStr in wChoices)
            {
                Debug.Log(this.correctAnswer + ":" + this.correctAnswerId + ":" + wStr);
            }
        }
        /// <summary>
        /// Compares the index in the choice id variable with the position SetWordChoiceLabels
        /// saved, and logs the result.
        /// </summary>
        public void onChoiceSelected()
        {
            int selectionIdx = GlobalVariables.GetIntegerValue(Constants.VarChoiceId);
            if (selectionIdx == this.correctAnswerId)
            {
                Debug.Log(selectionIdx + " Right");
            }
            else
            {
                Debug.Log(selectionIdx + " Wrong");
            }
        }
        /// <summary>
        /// Hides the check button and sets the paused variable to false.
        /// </summary>
        public void onCheckButtonClicked()
        {
            this.checkButton.SetActive(false);
            GlobalVariables.SetBooleanValue(Constants.VarPaused, false);
        }

        /// <summary>
        /// Pauses, stops all running action lists and hides the voice module before starting the
        /// SQ_Endgame action list, so no earlier list keeps running alongside it.
        /// </summary>
        public override void onWinGame()
        {
            isPaused = true;
            KickStarter.actionListManager.KillAllLists();
            this.HideVM();

            string path = Constants.pathActionListRes + "Logic/SQ_Endgame";
            ActionListAsset pa = Resources.Load(path) as ActionListAsset;
            pa.Interact();
        }

        public void onWinGame2()
        {
            base.onWinGame();
        }

        #region ScrollView
        /// <summary>
        /// 刷新chat内容
        /// </summary>
        void RefreshChatView()
        {
            // Updates the count with false as the position-reset argument, redraws the shown
            // items, then scrolls to the end.
            mLoopListView.SetListItemCount(AIChatDataMgr.TotalItemCount, false);
            mLoopListView.RefreshAllShownItem();

            mLoopListView.MovePanelToItemIndex(AIChatDataMgr.TotalItemCount, 0);
        }
        // Refresh the scroll view
        // If the scroll view contains too many item(more than 10), your can first scroll to the bottom with function mLoopListView.MovePanelToItemIndex(TotalItemCount-1)
        // and then call this function to refresh the contents
        void RefreshScrollView()
        {
            // The first call creates the list with OnGetItemByIndex as its item source; later
            // calls only set the new count and redraw.
            if (!scrollviewInited)
            {
                mLoopListView.InitListView(AIChatDataMgr.TotalItemCount, OnGetItemByIndex);
                scrollviewInited = true;

            }
            else
            {
                mLoopListView.SetListItemCount(AIChatDataMgr.TotalItemCount, true);
                mLoopListView.RefreshAllShownItem();
            }
        }
        // get a new item
        LoopListViewItem2 OnGetItemByIndex(LoopListView2 listView, int index)
        {
            if (index < 0 || index >= AIChatDataMgr.TotalItemCount)
            {
                return null;
            }

            // Take care of the content of item
            AIChatMsg chatMsg = AIChatDataMgr.GetChatMsgByIndex(index);
            if (chatMsg == null)
            {
                return null;
            }

            LoopListViewItem2 item = null;

            if (chatMsg.mPersonId == Constants.ChatPlayerId)
            {
                item = listView.NewListViewItem("ChatBubbleRight");
            }
            else if (chatMsg.mPersonId == Constants.ChatMiddleId)
            {
                item = listView.NewListViewItem("ChatBubbleMiddle");
            }
            else
            {
                item = listView.NewListViewItem("ChatBubbleLeft");
            }

            AIChatItem itemObj = item.GetComponent<AIChatItem>();

            // The flag stays set on a reused item, so Init runs only the first time that item is
            // handed out.
            if (item.IsInitHandlerCalled == false)
            {
                item.IsInitHandlerCalled = true;
                itemObj.Init();
            }

            itemObj.SetItemData(chatMsg, index);

            return item;
        }
        #endregion

    }
}
