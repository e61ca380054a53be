/*
 * Plain chat data: a person's id, name and head icon, and one message whose type selects text or
 * picture fields.
 */
using UnityEngine;

namespace RootChat
{
	/// <summary>
	/// 每个人的基本信息
	/// </summary>
	public class PersonInfo
	{
		public int mId;
		public string mName;
		public string mHeadIcon;
	}

	/// <summary>
	/// 每条消息的基本信息
	/// </summary>
	public class RootChatMsg
	{
		public int mPersonId;
		public MsgTypeEnum mMsgType;
		public string mSrtMsg;
		public string mPicMsgSpriteName;
		public int mPicWidth;
		public bool mFrameless;
	}
}
