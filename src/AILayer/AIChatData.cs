/*
 * Keeps the chat's speakers and messages in static storage shared by the scene. Init clears both
 * and registers the player, the unit's coach as id 1 and each unit speaker from id 2 upward,
 * loading a face sprite for each. The Add methods append messages, which the chat view reads by
 * index through GetChatMsgByIndex and TotalItemCount. The score methods also copy scores into
 * global integer variables.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SuperScrollView;

namespace AILayer {
    /// <summary>
    /// 聊天人物信息
    /// </summary>
    public class PersonInfo {

        public int mId;
        public string mName;
        public string mHeadIcon;
    }
    /// <summary>
    /// 聊天信息
    /// </summary>
    public class AIChatMsg {

        /// <summary>
        /// Speaker id; the chat view uses it to choose the bubble side.
        /// </summary>
        public int mPersonId;
        public MsgTypeEnum mMsgType;
        public string mSrtMsg;
        public string mPicMsgSpriteName;
        /// <summary>
        /// Content width for pictures and videos; 0 when the caller gives none.
        /// </summary>
        public int mPicWidth;
        public bool mFrameless;
        /// <summary>
        /// Set only on score messages of the matching kind.
        /// </summary>
        public WordBankData.WordBankObj mWordObj;
        public SentenceBankData.SentenceBankObj mSentObj;
    }
    /// <summary>
    /// 聊天内容数据管理器
    /// </summary>
    public class AIChatDataMgr {
        #region 初始化信息
        /// <summary>
        /// Static, so speakers and messages last until the next Init clears them.
        /// </summary>
        static Dictionary<int, PersonInfo> mPersonInfoDict =
            new Dictionary<int, PersonInfo>();
        static List<AIChatMsg> mChatMsgList = new List<AIChatMsg>();
        #endregion
        public static Sprite playerFace;
        /// <summary>
        /// Filled in speaker id order: index 0 is the coach (id 1), index 1 the first unit speaker
        /// (id 2), and so on.
        /// </summary>
        public static List<Sprite> npcFaces;
        /// <summary>
        /// 初始化
        /// </summary>
        public static void Init() {
            mChatMsgList.Clear();
            mPersonInfoDict.Clear();


            PersonInfo tPerson = new PersonInfo();
            tPerson.mHeadIcon = "Chat/Portrait_User_PH";
            tPerson.mId = Constants.ChatPlayerId;
            tPerson.mName = Data.loginData.data.username;
            mPersonInfoDict.Add(tPerson.mId, tPerson);

            // The user portrait texture is used when present, with its pivot at the bottom-left
            // corner; otherwise the placeholder resource loads.
            if (WebTools.UserPortrait != null) {
                playerFace = Sprite.Create(WebTools.UserPortrait, new Rect(0, 0, WebTools.UserPortrait.width, WebTools.UserPortrait.height), Vector2.zero);
            }
            else {
                playerFace = Resources.Load<Sprite>(tPerson.mHeadIcon);
            }

            npcFaces = new List<Sprite>();

            tPerson = new PersonInfo();
            // A null coach name falls back to "Teacher", which gives head icon "Portrait_Teacher".
            string s = Data.bookWordData_AIMS.units[Data.gameData.unitindex].coachname ?? "Teacher";
            tPerson.mHeadIcon = "Portrait_" + s;
            tPerson.mId = 1;
            tPerson.mName = s;

            mPersonInfoDict.Add(tPerson.mId, tPerson);

            Sprite s2 = GetSpeakerFace(tPerson.mHeadIcon);
            npcFaces.Add(s2);

            int id = 2;
            foreach (string speaker in Data.bookWordData_AIMS.units[Data.gameData.unitindex].speakers) {
                tPerson = new PersonInfo();
                tPerson.mHeadIcon = "Portrait_" + speaker;
                tPerson.mId = id;
                tPerson.mName = speaker;

                mPersonInfoDict.Add(tPerson.mId, tPerson);

                Sprite s3 = GetSpeakerFace(tPerson.mHeadIcon);
                npcFaces.Add(s3);

                id++;
            }
        }
        /// <summary>
        /// Looks in the course graphics folder, so courseid 7 and "Portrait_Teacher" give
        /// pathClassesRes + "7/" + pathGraphics + "Portrait_Teacher". If nothing loads it falls
        /// back to the shared teacher placeholder.
        /// </summary>
        static Sprite GetSpeakerFace(string pHeadIcon) {
            string path = Constants.pathClassesRes + Data.courseObj.courseid + "/" + Constants.pathGraphics + pHeadIcon;
            Debug.Log(path);
            Sprite tSprite = Resources.Load<Sprite>(path);

            if(tSprite == null) {
                tSprite = Resources.Load<Sprite>(Constants.pathChatRes + "Portrait_Teacher_PH");
            }

            return tSprite;
        }
        #region 外部调用函数
        /// <summary>
        /// 获取人物信息
        /// </summary>
        /// <returns></returns>
        public static PersonInfo GetPersonInfo(int personId) {
            PersonInfo pInfo = null;

            if (mPersonInfoDict.TryGetValue(personId, out pInfo)) {
                return pInfo;
            }

            return null;
        }

        /// <summary>
        /// 根据索引获取数据
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public static AIChatMsg GetChatMsgByIndex(int index) {
            // An out-of-range index returns null instead of throwing.
            if (index < 0 || index >= mChatMsgList.Count) {
                return null;
            }
            return mChatMsgList[index];
        }
        /// <summary>
        /// 获取总数量
        /// </summary>
        /// <returns></returns>
        public static int TotalItemCount {
            get {
                return mChatMsgList.Count;
            }
        }
        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="pMessage"></param>
        public static void AddMessage(int pPersonId,string pMessage) {
            AIChatMsg tmp = new AIChatMsg();
            tmp.mMsgType = MsgTypeEnum.Str;
            tmp.mPersonId = pPersonId;
            tmp.mSrtMsg = pMessage;

            mChatMsgList.Add(tmp);
        }

        /// <summary>
        /// isVideo selects the Video or Picture type; the path is stored exactly as given.
        /// </summary>
        public static void AddPictureOrVideo(int pPersonId, string pPictureId, bool isVideo, bool isFrameless, int pContentWidth = 0)
        {
            AIChatMsg tmp = new AIChatMsg();
            if (isVideo)
            {
                tmp.mMsgType = MsgTypeEnum.Video;
            }
            else
            {
                tmp.mMsgType = MsgTypeEnum.Picture;
            }
            tmp.mPersonId = pPersonId;
            tmp.mPicMsgSpriteName = pPictureId;
            tmp.mPicWidth = pContentWidth;
            tmp.mFrameless = isFrameless;

            mChatMsgList.Add(tmp);
        }
        public static void AddWordScore(int pPersonId, WordBankData.WordBankObj pBankObj)
        {
            AIChatMsg tmp = new AIChatMsg();
            tmp.mMsgType = MsgTypeEnum.WordScore;
            tmp.mPersonId = pPersonId;
            tmp.mWordObj = pBankObj;

            mChatMsgList.Add(tmp);
            // After appending, writes the word score, cast to int, into global integer variables 3
            // and 8.
            AC.GlobalVariables.SetIntegerValue(3, (int)tmp.mWordObj.score);
            AC.GlobalVariables.SetIntegerValue(8, (int)tmp.mWordObj.score);
        }
        public static void AddSentenceScore(int pPersonId, SentenceBankData.SentenceBankObj pBankObj)
        {
            AIChatMsg tmp = new AIChatMsg();
            tmp.mMsgType = MsgTypeEnum.SentenceScore;
            tmp.mPersonId = pPersonId;
            tmp.mSentObj = pBankObj;

            mChatMsgList.Add(tmp);
            // Writes the overall score to variables 3 and 8, and accuracy, integrity and fluency
            // to 5, 6 and 7, each cast to int.
            AC.GlobalVariables.SetIntegerValue(3, (int)tmp.mSentObj.score);
            AC.GlobalVariables.SetIntegerValue(5, (int)tmp.mSentObj.accuracy);
            AC.GlobalVariables.SetIntegerValue(6, (int)tmp.mSentObj.integrity);
            AC.GlobalVariables.SetIntegerValue(7, (int)tmp.mSentObj.fluency);
            AC.GlobalVariables.SetIntegerValue(8, (int)tmp.mSentObj.score);
        }
        #endregion
    }
}
