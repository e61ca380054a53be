/*
 * Fills one chat bubble in a LoopListView2 list from a RootChatMsg. It sets the speaker's face,
 * shows at most one of the text, picture or video children according to the message type, and
 * sizes the background to that child plus padding. It then colours the bubble by speaker and sets
 * the row height so the row is never shorter than the icon. Messages from Constants.ChatMiddleId
 * skip the face and size the row from the bubble alone. mItemDataIndex records which data row this
 * reusable item currently shows.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using SuperScrollView;
using RootChat;


public class RootChatItem : MonoBehaviour
{
    public TextMeshProUGUI mMsgText;
    public Image mMsgPic;
    public UnitVideo mMsgVideo;
    public Image mIcon;
    public Image mItemBg;
    public Image mArrow;

    //debug.
    public TextMeshProUGUI mIndexText;
    //debug.

    public int ItemIndex
    {
        get
        {
            return mItemDataIndex;
        }
    }

    /// <summary>
    /// The padding is added on both sides of each axis, so a 200x60 text gives a 240x100
    /// background.
    /// </summary>
    private readonly int _padding = 20; //bubble padding, actually its leftpadding, rightpadding, toppadding, bottompadding

    /// <summary>
    /// This stays -1 until SetItemData first runs. After that it follows whichever row the list
    /// view last assigned to this item.
    /// </summary>
    protected int mItemDataIndex = -1;


    public void Init()
    {

    }


    public void SetItemData(RootChatMsg itemData, int itemIndex)
    {
        if (mIndexText)
        {
            mIndexText.text = itemIndex.ToString();
        }


        //初始化背景尺寸
        if (itemData.mPersonId != Constants.ChatMiddleId)
        {
            //显示头图
            RootChat.RootChatDataMgr.GetPersonInfo(itemData.mPersonId);
            // NPC faces are looked up at personId - 1, so the first NPC has id 1.
            mIcon.sprite = GetSpeakerFace(itemData.mPersonId);

        }

        mItemDataIndex = itemIndex;

        //一套业务逻辑，控制三个显示界面
        // -mMsgText-mMsgPic-mMsgVideo-

        Vector2 bgSize = mItemBg.GetComponent<RectTransform>().sizeDelta;
        // All three children are hidden first because an item may still show the content of the
        // message it displayed before.
        mMsgText.gameObject.SetActive(false);
        mMsgPic.gameObject.SetActive(false);
        mMsgVideo.gameObject.SetActive(false);
        if (itemData.mMsgType == MsgTypeEnum.Text)
        {
            mMsgText.gameObject.SetActive(true);
            mMsgText.text = itemData.mSrtMsg;

            //测试内容撑开大小
            mMsgText.GetComponent<ContentSizeFitter>().SetLayoutVertical();

            // The fitter's SetLayoutVertical just above resizes the text right away, so this size
            // reflects the new text rather than the previous message.
            bgSize.x = mMsgText.GetComponent<RectTransform>().sizeDelta.x + (_padding * 2);
            bgSize.y = mMsgText.GetComponent<RectTransform>().sizeDelta.y + (_padding * 2);
        }
        else if (itemData.mMsgType == MsgTypeEnum.Picture)
        {
            mMsgPic.gameObject.SetActive(true);
            mMsgPic.sprite = GetBubblePicture(itemData.mPicMsgSpriteName);
            // SetNativeSize makes the image rect match the sprite's pixel size, and that size then
            // drives the bubble size.
            mMsgPic.SetNativeSize();

            bgSize.x = mMsgPic.GetComponent<RectTransform>().sizeDelta.x + (_padding * 2);
            bgSize.y = mMsgPic.GetComponent<RectTransform>().sizeDelta.y + (_padding * 2);
        }
        else if (itemData.mMsgType == MsgTypeEnum.Video)
        {
            mMsgVideo.gameObject.SetActive(true);
            mMsgVideo.LoadClip(itemData.mPicMsgSpriteName);
            // An mPicWidth of 2 forces a 1300x975 video rect. Any other value keeps the rect's
            // current size.
            if (itemData.mPicWidth == 2)
            {
                mMsgVideo.GetComponent<RectTransform>().sizeDelta = new Vector2(1300, 975);
            }

            bgSize.x = mMsgVideo.GetComponent<RectTransform>().sizeDelta.x + (_padding * 2);
            bgSize.y = mMsgVideo.GetComponent<RectTransform>().sizeDelta.y + (_padding * 2);
        }

        // Frameless messages hide the background and the arrow, but bgSize is still used below for
        // the row height.
        if (itemData.mFrameless == true)
        {
            mItemBg.gameObject.SetActive(false);

            if (mArrow)
            {
                mArrow.gameObject.SetActive(false);
            }
        }
        else
        {
            mItemBg.gameObject.SetActive(true);

            if (mArrow)
            {
                mArrow.gameObject.SetActive(true);
            }

            mItemBg.GetComponent<RectTransform>().sizeDelta = bgSize;

            SetBubbleColor(itemData.mPersonId);
        }

        if (itemData.mPersonId != Constants.ChatMiddleId)
        {
            // Row height is the larger of the bubble and icon heights, e.g. a 100-high bubble
            // beside a 120-high icon gives 120.
            SetDialogueMinSize(bgSize, mIcon.rectTransform.sizeDelta.y);
        }
        else
        {
            // Using the bubble's own height as the minimum makes a middle row exactly as tall as
            // its bubble.
            SetDialogueMinSize(bgSize, bgSize.y);
        }
    }




    public void onButtonClicked()
    {
        Debug.Log("ID:" + mItemDataIndex);
    }


    Sprite GetSpeakerFace(int pPersonId)
    {
        if (pPersonId == Constants.ChatPlayerId)
        {
            return RootChatDataMgr.playerFace;
        }

        // The player id is handled above. Every other id maps to npcFaces[id - 1], so id 1 reads
        // npcFaces[0].
        return RootChatDataMgr.npcFaces[pPersonId - 1];
    }


    Sprite GetBubblePicture(string pPictureFilename)
    {
        string path = pPictureFilename;

        Debug.Log("Filename:" + path);

        // The stored name is used unchanged as a Resources path. Resources.Load returns null when
        // no sprite exists there.
        return Resources.Load<Sprite>(path);
    }


    void SetBubbleColor(int pPersonId)
    {
        if (pPersonId == Constants.ChatPlayerId)
        {
            mItemBg.color = Color.white;    //玩家白色
        }
        else if (pPersonId == Constants.ChatMiddleId)
        {
            mItemBg.color = Color.gray;    //中间灰色
        }
        else
        {
            mItemBg.color = new Color32(150, 230, 255, 255);  //NPC蓝色
        }

        if (mArrow)
        {
            // The arrow copies the bubble colour so both are drawn in the same colour.
            mArrow.color = mItemBg.color;
        }

    }


    void SetDialogueMinSize(Vector2 pBubbleSize, float pIconHeight)
    {
        RectTransform rect = this.gameObject.GetComponent<RectTransform>();

        float height = pBubbleSize.y;
        if (height < pIconHeight)
        {
            height = pIconHeight;
        }

        // Only the vertical size of this item's RectTransform changes; the width is left as it is.
        rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, height);
    }
}
