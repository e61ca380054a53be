using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class IpaCtrl : MonoBehaviour
{
    public Image ipaButton0;
    public Image ipaButton1;
    public Image ipaButton2;
    public Image ipaButton3;
    public GameObject IPAPanel;
    /// <summary>
    /// List supplied by SetIPA; button n maps to entry n.
    /// </summary>
    private List<string> ipaCode;
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
    public void onIpaButtonClicked(int index)
    {
        Debug.Log(ipaCode[index]);
        // IPAPanel reads this code in its OnEnable, so it must be set before the panel is
        // activated.
        Tools.loadedFilename = ipaCode[index];
        if (IPAPanel)
        {
            IPAPanel.SetActive(true);
        }
    }
    public void SetIPA(List<string> pIpaCodeList)
    {
        ipaCode = pIpaCodeList;
        ipaButton0.gameObject.SetActive(false);
        ipaButton1.gameObject.SetActive(false);
        ipaButton2.gameObject.SetActive(false);
        ipaButton3.gameObject.SetActive(false);
        // Buttons are filled in order, each only if the list is long enough; entries past the
        // fourth are ignored. When no icon exists, the button keeps its sprite and shows the code
        // as text.
        if (ipaCode.Count > 0)
        {
            Sprite tempSprite = LoadIpaIcon(ipaCode[0]);
            if (tempSprite == null)
            {
                ipaButton0.transform.Find("Text").GetComponent<Text>().text = ipaCode[0];
            }
            else
            {
                ipaButton0.sprite = tempSprite;
            }
            ipaButton0.gameObject.SetActive(true);
            if (ipaCode.Count > 1)
            {
                tempSprite = LoadIpaIcon(ipaCode[1]);
                if (tempSprite == null)
                {
                    ipaButton1.transform.Find("Text").GetComponent<Text>().text = ipaCode[1];
                }
                else
                {
                    ipaButton1.sprite = tempSprite;
                }
                ipaButton1.gameObject.SetActive(true);
                if (ipaCode.Count > 2)
                {
                    tempSprite = LoadIpaIcon(ipaCode[2]);
                    // The sprite is assigned even when null, so these buttons lose their image and
                    // show only the text.
                    ipaButton2.sprite = tempSprite;
                    if (tempSprite == null)
                    {
                        ipaButton2.transform.Find("Text").GetComponent<Text>().text = ipaCode[2];
                    }
                    else
                    {
                        ipaButton2.sprite = tempSprite;
                    }
                    ipaButton2.gameObject.SetActive(true);

                    if (ipaCode.Count > 3)
                    {
                        tempSprite = LoadIpaIcon(ipaCode[3]);
                        ipaButton3.sprite = tempSprite;
                        if (tempSprite == null)
                        {
                            ipaButton3.transform.Find("Text").GetComponent<Text>().text = ipaCode[3];
                        }
                        else
                        {
                            ipaButton3.sprite = tempSprite;
                        }
                        ipaButton3.gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private Sprite LoadIpaIcon(string pIpaCode)
    {
        // Looks up Constants.pathIpaIconsFromResource plus the code; a missing icon is logged and
        // returned as null.
        Sprite tempSprite = Resources.Load<Sprite>(Constants.pathIpaIconsFromResource + pIpaCode);
        if (tempSprite == null)
        {
            Debug.Log("IPA: " + pIpaCode);
        }
        return tempSprite;
    }
}
