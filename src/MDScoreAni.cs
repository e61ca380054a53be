/*
 * Floating score popup: SetWin or SetClose picks the text to show, and Update moves it up 20 units
 * a second and fades it to zero in about a second. It then returns the object to the MDTools pool.
 */
using UnityEngine;
using UnityEngine.UI;

public class MDScoreAni : MonoBehaviour
{
    public Text TWin;
    public Text TClose;
    Text ShowT;
    public void SetWin(int score)
    {
        TWin.text = "+" + score;
        ShowT = TWin;
        Show();
    }
    public void SetClose(int score)
    {
        TClose.text = "-" + score;
        ShowT = TClose;
        Show();
    }
    void Show()
    {
        gameObject.SetActive(true);
        ShowT.gameObject.SetActive(true);
    }
    private void Update()
    {
        gameObject.transform.Translate(Vector3.up * Time.deltaTime * 20, Space.Self);
        ShowT.canvasRenderer.SetAlpha(ShowT.canvasRenderer.GetAlpha() - Time.deltaTime);
        if (ShowT.canvasRenderer.GetAlpha() <= 0)
        {
            MDTools.Get.RecycleAni(gameObject);
        }
    }
    private void OnDisable()
    {
        // Restores alpha and hides the text so a pooled popup starts fresh.
        ShowT.canvasRenderer.SetAlpha(1);
        ShowT.gameObject.SetActive(false);
    }
}
