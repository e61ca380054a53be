/*
 * Turns a word card between two faces by rotating A and B about the Y axis, and speaks the word
 * when the card is clicked. Init sets A to 0° and B to 90° and fills the sprite, the two word
 * texts and the Chinese text. BtnClick starts BE or BD on a 0.02 s InvokeRepeating loop. On each
 * tick one object turns 4° toward 90°; once it is edge-on, the other object turns back toward 0°
 * and bol changes. CycWordPanel reads bol to decide which cards to turn.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;

public class CycWordItem : MonoBehaviour, IPointerClickHandler
{
    private Quaternion T;
    private Quaternion V;
    public GameObject A;
    public GameObject B;
    public Image wordImage;
    public TextMeshProUGUI wordText;
    public TextMeshProUGUI wordText1;
    public Text chineseText;
    public GameObject bg;
    public AudioController audioController;
    /// <summary>
    /// True while A is the turned-in side; BE sets it false and BD sets it true as soon as the
    /// first object reaches about 90°, which is before the second object finishes turning.
    /// </summary>
    public bool bol = true;
    private System.Action<GameObject> action;
    void Start()
    {
      
    }

    public void Init(Sprite pSprite, string pWord, string pChinese, AudioController audioController,System.Action<GameObject> pAction)
    {
        A.transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        B.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        wordImage.sprite = pSprite;
        wordText.text = wordText1.text = pWord;
        chineseText.text = pChinese;
        this.audioController = audioController;
        action = pAction;
        
    }
    // Update is called once per frame
    void Update()
    {
        
    }
    public void BtnClick()  //点击图片翻转中文，点击中文翻转图片
    {
        if (bol)
        {
            // BE starts at once, while BD below waits 0.5 s; each call also cancels the opposite
            // loop.
            InvokeRepeating("BE", 0, 0.02f);
            CancelInvoke("BD");
        }
        else
        {
            InvokeRepeating("BD", 0.5f, 0.02f);
            CancelInvoke("BE");
        }
    }
    void BE()
    {
        T = Quaternion.Euler(0f, 90f, 0f);
        V = Quaternion.Euler(0f, 0f, 0f);
        A.transform.rotation = Quaternion.RotateTowards(A.transform.rotation, T, 4f);
        // The 89–91 window catches the end of the turn, because RotateTowards stops exactly at the
        // target: 4° steps go 0, 4, …, 88, then 90 on the 23rd tick.
        if (A.transform.eulerAngles.y > 89 && A.transform.eulerAngles.y < 91)
        {

            B.transform.rotation = Quaternion.RotateTowards(B.transform.rotation, V, 4f);
            bol = false;
        }
    }
    void BD()
    {
        T = Quaternion.Euler(0f, 90f, 0f);
        V = Quaternion.Euler(0f, 0f, 0f);
        B.transform.rotation = Quaternion.RotateTowards(B.transform.rotation, T, 4f);
        if (B.transform.eulerAngles.y > 89 && B.transform.eulerAngles.y < 91)
        {

            A.transform.rotation = Quaternion.RotateTowards(A.transform.rotation, V, 4f);
            bol = true;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Speaks the word shown on the card, then hands bg to the callback that was given to Init.
        audioController.PlayWordSound(wordText.text);
        action?.Invoke(bg);
    }
}
