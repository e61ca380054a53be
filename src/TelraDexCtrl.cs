/*
 * Shows a web page inside the scene through an embedded browser. Awake always picks the Windows
 * browser panel and hides the Android one. It then takes the RectTransform and browser from that
 * panel, so the choice has to be made first. Start gets the page address, shows it in urlText only
 * when Constants.isBastUrl is set, and loads it. A console-message hook sets the browser zoom on
 * each message. OnDestroy stops the browser, and the quit button sets Data.IsTime before quitting.
 */
using System;
using System.Threading.Tasks;
using AILayer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using ZenFulcrum.EmbeddedBrowser;

public class TelraDexCtrl : MonoBehaviour
{
    public GameObject topImage;
    public TextMeshProUGUI timeText;
    public TextMeshProUGUI urlText;
    private RectTransform urlImage;
    private float time;

    public GameObject browserImage;
    public GameObject browserImage_WIN;
    public GameObject browserImage_ANDROID;
    private Browser browser;


    void Awake()
    {
        Data.IsTime = false;
        // InitBrowser and the urlImage lookup below both read browserImage, so this assignment has
        // to run before them.
        browserImage = browserImage_WIN;
        browserImage_ANDROID.SetActive(false);
        urlImage = browserImage.gameObject.GetComponent<RectTransform>();
        InitBrowser();

    }
    async void Start()
    {
        var url = WebTools.GetTelraDexUrl();
        if (Constants.isBastUrl)
        {
            urlText.text = url;
        }


        await ShowUrlAsync(url);

        time = 0;

    }
    void Update()
    {
    }
    public Browser Browser
    {
        get { return browser; }
    }
    private void InitBrowser()
    {

        (browserImage.GetComponentInChildren<RawImage>()).gameObject.AddComponent<PointerUIGUI>();
        this.browser = browserImage.GetComponentInChildren<Browser>();
        // Each console message from the page resets the zoom: 1 when Mold is 3, and 0 for any
        // other value.
        this.browser.onConsoleMessage += (message, source) =>
        {
            if (Singleton<ExercisesManager>.Instance.Mold != 3)
            {
                browser.Zoom = 0;
            }
            else
            {
                browser.Zoom = 1;
            }
            Debug.Log("回调" + browser.Zoom);
        };
    }
    public void CloseBrowser()
    {
        Browser.Stop();

        browserImage.SetActive(false);
    }
    public async Task ShowUrlAsync(string Url)
    {
        browserImage.SetActive(true);
        Browser.LoadURL(Url, true);

    }

    /// <summary>
    /// The exception is only logged here, so a failure while stopping the browser does not break
    /// teardown of the object.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            CloseBrowser();
        }
        catch (Exception e)
        {
            Debug.Log("关闭网页报错：" + e);
        }
    }

    public void onQuitButtonClicked()
    {
        Data.IsTime = true;
        Director.QuitGame();
    }
}
