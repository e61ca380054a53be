/*
 * Exposes the most recently awakened instance through Get and lazily sets up an embedded browser.
 * On first access or at Start it adds PointerUIGUI to the child RawImage for input, takes the
 * child Browser and loads a fixed page.
 */
using UnityEngine;
using ZenFulcrum.EmbeddedBrowser;

public class SpaceHomeManager : MonoBehaviour
{
    public static SpaceHomeManager Get;
    public GameObject browserImage;
    Browser browser;

    private void Awake()
    {
        Get = this;
    }

    private void Start()
    {
        if (browser == null)
        {
            InitBrowser();
        }
    }

    public Browser Browser
    {
        get {
                if (browser == null)
                {
                    InitBrowser();
                }
                return browser;
            }
    }

    void InitBrowser()
    {
        browserImage.GetComponentInChildren<UnityEngine.UI.RawImage>().gameObject.AddComponent<PointerUIGUI>();
        browser=browserImage.GetComponentInChildren<Browser>();
        browser.LoadURL("https://app.example/static/game/loading.html", true);
    }
}
