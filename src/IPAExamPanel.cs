/*
 * Drives a panel of IPA buttons. On enable the audio toggle is switched off and the title follows
 * Director.isIpaVideo. A click with index num either plays that unit's audio, refuses indices
 * above 43, opens the unit after loading the word bundle, or records the unit's file name and
 * opens the video panel.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class IPAExamPanel : MonoBehaviour
{
    public TextMeshProUGUI titText;
    public Toggle audioToggle;
    // Start is called before the first frame update
    void Start()
    {
    }

    private void OnEnable()
    {
        audioToggle.isOn = false;
        if (!Director.isIpaVideo)
        {
            titText.text = "发音全球通";
        }
        else
        {
            titText.text = "国际音标示范";
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void onIPAButtonCilcked(int num)
    {
        if (audioToggle.isOn)
        {
            Data.LoadAIMSBookData("SCHOOL", "IPA", 0);
            // The clip name is the part of the unit's scenename after the first underscore, so
            // "IPA_a" loads "Audio/IPA/a". A scenename without '_' makes index [1] throw.
            AudioController.Instance.PlayByClip(Resources.Load<AudioClip>("Audio/IPA/"+ Data.bookWordData_AIMS.units[num].scenename.Split('_')[1]));
        }
        else
        {
            // Outside audio mode, indices above 43 only get a not-yet-available dialog.
            if (num > 43)
            {
                CoreEngine.Get.ConfirmDialog("内容暂未上架", delegate {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                }, delegate
                {

                }, false);
            }
            else
            {
                if (!Director.isIpaVideo)
                {
                    PageManager.Get.loadBookPanel.SetActive(true);
                    // The loading panel shows first. After the bundle loads, the callback sets up
                    // task score data when not in a task, stamps the current time, loads the IPA
                    // data and opens unit num.
                    StartCoroutine(LoadWordAB(() => {
                        if (!Director.isTask)
                        {
                            Data.InitTaskAIMSScoreData(1);
                        }
                        if (Data.newTaskScoreObj != null)
                        {
                            Data.newTaskScoreObj.prc_date = int.Parse(Tools.GetTimeStamp(true));
                        }
                        Data.LoadIpaWordData("");
                        Data.LoadAIMSBookData("SCHOOL", "IPA", 0);
                        Director.OpenUnit(num);
                    }));
                }
                else
                {
                    Data.LoadAIMSBookData("SCHOOL", "IPA", 0);
                    Tools.loadedFilename = Data.bookWordData_AIMS.units[num].scenename.Split('_')[1];
                    PageManager.Get.ipaVideoPanel.SetActive(true);
                }
            }
        }
    }


    /// <summary>
    /// The short waits let a frame render, such as the loading panel, before the bundle load and
    /// again before action runs. A null action is skipped.
    /// </summary>
    IEnumerator LoadWordAB(System.Action action = null)
    {
        yield return new WaitForSeconds(0.02f);
        AssetbundleManager.LoadWordBundle();
        yield return new WaitForSeconds(0.02f);
        action?.Invoke();
    }

}
