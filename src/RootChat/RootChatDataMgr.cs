/*
 * Static store behind a chat view. Init resets all state and registers two people, the player
 * under Constants.ChatPlayerId and an NPC under id 1, then loads their face sprites. Messages are
 * appended by AddMessage or AddPictureOrVideo and read back by index, with TotalItemCount as the
 * bound. Calling Init again clears every message.
 */
using BookTools;
using PathCreation;
using System.Collections.Generic;
using UnityEngine;

namespace RootChat
{
	/// <summary>
	/// 管理对话框所有数据
	/// </summary>
	public class RootChatDataMgr
	{
		private static Dictionary<int, PersonInfo> mPersonInfoDict 
			= new Dictionary<int, PersonInfo>();
		private static List<RootChatMsg> mChatMsgList 
			= new List<RootChatMsg>();
		public static Sprite playerFace;
		public static List<Sprite> npcFaces;
		public static void Init()
		{
			mChatMsgList.Clear();
			mPersonInfoDict.Clear();
			
			PersonInfo playerInfo = new PersonInfo();
			playerInfo.mHeadIcon = "Chat/Portrait_User_PH";
			playerInfo.mId = Constants.ChatPlayerId;
			playerInfo.mName = Data.loginData.data.username;
			// Dictionary.Add throws on a duplicate key, so the NPC registration below fails if
			// Constants.ChatPlayerId is also 1.
			mPersonInfoDict.Add(playerInfo.mId,playerInfo);

            
            PersonInfo npcInfo = new PersonInfo();
			npcInfo.mHeadIcon = "Chat/Root";
			npcInfo.mId = 1;//测试环境固定为1 现在的NPC
			npcInfo.mName = Data.loginData.data.username;
			mPersonInfoDict.Add(npcInfo.mId,npcInfo);

			if(WebTools.UserPortrait != null){
				// The sprite covers the whole downloaded texture, with its pivot at the lower-left
				// corner.
				playerFace = Sprite.Create(WebTools.UserPortrait,new Rect(0,0,WebTools.UserPortrait.width,WebTools.UserPortrait.height),Vector2.zero);
			}
			else{
				playerFace = Resources.Load<Sprite>(playerInfo.mHeadIcon);
			}
			npcFaces = new List<Sprite>();
			npcFaces.Add(Resources.Load<Sprite>(npcInfo.mHeadIcon));
		}

		public static PersonInfo GetPersonInfo(int personId)
		{
			PersonInfo info = null;
			// An unknown id returns null.
			if (mPersonInfoDict.TryGetValue(personId, out info))
			{
				return info;
			}
			return null;
		}

		public static RootChatMsg GetChatMsgByIndex(int index)
		{
			// An index outside 0 to Count-1 returns null instead of throwing.
			if (index < 0 || index >= mChatMsgList.Count)
			{
				return null;	
			}
			return mChatMsgList[index];
		}

		public static int TotalItemCount
		{
			get { 
				return mChatMsgList.Count;		
			}
		}

		public static void AddMessage(int pPersonId, string pMessage)
		{
			RootChatMsg msg = new RootChatMsg();
			msg.mMsgType = MsgTypeEnum.Str;
			msg.mPersonId = pPersonId;
			msg.mSrtMsg = pMessage;
			mChatMsgList.Add(msg);
		}

		public static void AddPictureOrVideo(int pPersonId, string pPictureId, bool isVideo,bool isFrameless, int pContentWidth = 0)
		{
			RootChatMsg msg = new RootChatMsg();
			if (isVideo) {
				msg.mMsgType = MsgTypeEnum.Video;
			}
			else {
				msg.mMsgType = MsgTypeEnum.Picture;		
			}
			
			msg.mPersonId = pPersonId;
			msg.mPicMsgSpriteName = pPictureId;
			// Width is 0 when the caller omits it.
			msg.mPicWidth = pContentWidth;
			msg.mFrameless = isFrameless;

			mChatMsgList.Add(msg);
		}
	}
}
