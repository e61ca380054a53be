/*
 * Renders one chat message into a reused view: SetItemData records the list position, picks the
 * speaker's face, hides the text, picture and video children, then shows exactly one of them by
 * message type and toggles the background frame. Init must run first so the colored score text can
 * use rich-text tags.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace AILayer
{
    /// <summary>
    /// One bubble of the AI lesson chat: a text, a picture, a video, or the score card of a spoken
    /// word or sentence, with the speaker's face.
    /// </summary>
    public class AIChatItem : MonoBehaviour
    {
        public TextMeshProUGUI mMsgText;
        public Image mMsgPic;
        public UnitVideo mMsgVideo;
        public Image mIcon;
        public Image mItemBg;

        /// <summary>
        /// Stays -1 until SetItemData runs, so a view that was never filled reports no valid index.
        /// </summary>
        protected int mItemDataIndex = -1;
        public int ItemIndex => mItemDataIndex;

        public void Init()
        {
            mMsgText.richText = true;
        }

        public void SetItemData(AIChatMsg itemData, int itemIndex)
        {
            mItemDataIndex = itemIndex;
            // Middle-speaker messages keep whatever face the view already has. NPC ids start at 1,
            // so id 2 reads npcFaces[1].
            if (itemData.mPersonId != Constants.ChatMiddleId && mIcon != null)
                mIcon.sprite = itemData.mPersonId == Constants.ChatPlayerId
                    ? AIChatDataMgr.playerFace
                    : AIChatDataMgr.npcFaces[itemData.mPersonId - 1];

            // All three children are hidden first because a recycled view may still show the
            // previous message's content.
            mMsgText.gameObject.SetActive(false);
            mMsgPic.gameObject.SetActive(false);
            mMsgVideo.gameObject.SetActive(false);
            switch (itemData.mMsgType)
            {
                case MsgTypeEnum.Picture:
                    mMsgPic.gameObject.SetActive(true);
                    mMsgPic.sprite = Resources.Load<Sprite>(itemData.mPicMsgSpriteName);
                    // Sizes the image to the loaded sprite's own pixel size.
                    mMsgPic.SetNativeSize();
                    break;
                case MsgTypeEnum.Video:
                    mMsgVideo.gameObject.SetActive(true);
                    mMsgVideo.LoadClip(itemData.mPicMsgSpriteName);
                    break;
                case MsgTypeEnum.WordScore:
                    // Shows the word colored by Tools.SetTextColor for its score, then two spaces
                    // and the number, e.g. a score of 85 ends in "  85".
                    ShowText(Tools.SetTextColor(itemData.mWordObj.word, itemData.mWordObj.score) + "  " + itemData.mWordObj.score);
                    break;
                case MsgTypeEnum.SentenceScore:
                    ShowText(Tools.SetTextColor(itemData.mSentObj.sentencetext, itemData.mSentObj.score) + "  " + itemData.mSentObj.score);
                    break;
                default:
                    ShowText(itemData.mSrtMsg);
                    break;
            }
            // Frameless messages hide the bubble background. Views without one skip the toggle.
            if (mItemBg != null)
                mItemBg.gameObject.SetActive(!itemData.mFrameless);
        }

        void ShowText(string text)
        {
            mMsgText.gameObject.SetActive(true);
            mMsgText.text = text;
        }
    }
}
