/*
 * Score badge and click target for one node of the draggable grammar map, identified only by its
 * GameObject name: 01 for a topic, 01-02 for a subtopic, 01-02-03 for a sub2 entry. GrammarPanel
 * calls FindScore for the node's own exam score and SetScore for rolled-up scores. A click opens
 * the tutorial bundle for a leaf after isHaveAb accepts it, or the topic overlay panel for a node
 * with children. Presses are passed to the active map image so dragging still starts from a
 * button.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MapButton : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    /// <summary>
    /// Chooses the pgm or gm prefix used in bundle names and exam ids; it is a per-button setting,
    /// not read from Data.gradeType.
    /// </summary>
    public bool isPrimary = false;
    private string main;
    private string sub;
    private string sub2;

    /// <summary>
    /// Exam score, or -1 when there is none; GrammarPanel reads it when averaging.
    /// </summary>
    public float score;

    public TextMeshProUGUI scoreText;
    //小学是pgm

    private string GMName
    {
        get
        {
            if (isPrimary)
            {
                return "pgm";
            }
            else
            {
                return "gm";
            }
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // The name is parsed once and cached: 01-02-03 gives main 01, sub 02 and sub2 03, and a
        // name without a dash is a topic. The parts are 1-based indices into Data.grammarData,
        // hence the -1 on each.
        if (main == "" || main == null)
        {
            if (gameObject.name.Contains("-"))
            {
                string[] temp = gameObject.name.Split('-');

                for (int i = 0; i < temp.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            main = temp[0];
                            break;
                        case 1:
                            sub = temp[1];
                            break;
                        case 2:
                            sub2 = temp[2];
                            break;
                    }
                }
            }
            else
            {
                main = gameObject.name;
            }
        }

        // The bundle name is the prefix plus the topic digits, such as gm01, and grammarName is
        // the upper-case prefix plus the full name, such as GM01-02-03, the same id format
        // Sub2Item uses.
        if (sub2 != "" && sub2 != null)
        {
            //教程对应正确
            if (isHaveAb(GMName +
                         gameObject.name
                             .Substring(0, 2)))
            {
                ExplainManager.startPage = "1";
                ExplainManager.grammarName = GMName.ToUpper() + gameObject.name;
                ExplainManager.grammarTag = Data.grammarData.grammar[int.Parse(main) - 1].sub[int.Parse(sub) - 1]
                    .sub2[int.Parse(sub2) - 1];
              
                PageManager.Get.loadBookPanel.SetActive(true);
                AssetbundleManager.LoadBookBundle(GMName +
                                                  gameObject.name
                                                      .Substring(0, 2));

                Director.InitGeammar();
            }
        }

        else if (sub != "" && sub != null)
        {
            // A subtopic with sub2 entries opens the overlay for that subtopic instead of a
            // tutorial.
            if (Data.grammarData.grammar[int.Parse(main) - 1].sub[int.Parse(sub) - 1].sub2.Count > 0)
            {
                //大的版块
                var tempMenu = PageManager.Get.grammarPanel.GetComponent<GrammarPanel>();
                tempMenu.allMapPanel.Init(main, sub);
                tempMenu.allMapPanel.gameObject.SetActive(true);
            }
            else
            {
                //教程对应正确
                if (isHaveAb(GMName + gameObject.name
                                .Substring(0, 2)))
                {
                    ExplainManager.startPage = "1";
                    ExplainManager.grammarName = GMName.ToUpper() + gameObject.name;
                    ExplainManager.grammarTag = Data.grammarData.grammar[int.Parse(main) - 1].sub[int.Parse(sub) - 1]
                        .name;
                    
                    PageManager.Get.loadBookPanel.SetActive(true);
                    AssetbundleManager.LoadBookBundle(GMName + gameObject.name
                                                          .Substring(0, 2));

                    Director.InitGeammar();
                }
            }
        }
        else
        {
            //大的版块
            var tempMenu = PageManager.Get.grammarPanel.GetComponent<GrammarPanel>();
            // For a topic, sub is still null, so the overlay is opened for the whole topic.
            tempMenu.allMapPanel.Init(main, sub);
            tempMenu.allMapPanel.gameObject.SetActive(true);
        }
    }


    public void OnPointerDown(PointerEventData eventData)
    {
        // This handler takes the press, so it would not reach the map image below. Forwarding it
        // lets MapImage record its grip offset, while drag events, which this class does not
        // handle, still go to the map.
        if (Data.gradeType == Constants.GradeType.PrimarySchool)
        {
            PageManager.Get.grammarPanel.GetComponent<GrammarPanel>().primaryMapImage.OnPointerDown(eventData);
        }
        else
        {
            PageManager.Get.grammarPanel.GetComponent<GrammarPanel>().mapImage.OnPointerDown(eventData);
        }
    }

    public void FindScore()
    {
        // A button named 01-02-03 looks up the id GM01-02-03, or PGM01-02-03 when isPrimary is
        // set.
        GrammarExamScoreObj grammarExamScoreObj =
            Data.grammarExamData.Find(u => u.id == GMName.ToUpper() + gameObject.name);

        // scoreText is found lazily here, and SetScore relies on it, so FindScore must run on a
        // button before its score is set.
        if (scoreText == null)
        {
            scoreText = transform.Find("ScoreImage/ScoreBG/Text (TMP)").GetComponent<TextMeshProUGUI>();
        }

        scoreText.transform.parent.parent.gameObject.SetActive(true);

        if (grammarExamScoreObj != null)
        {
            score = grammarExamScoreObj.score;
            scoreText.text = Tools.GetScoreLevel(score);
        }
        else
        {
            score = -1;
            scoreText.text = "?";
        }

        scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(score);
    }

    public void SetScore(float pScore)
    {
        // Used for rolled-up scores; -1 shows ? just like a missing result.
        score = pScore;

        if (score >= 0)
        {
            scoreText.text = Tools.GetScoreLevel(score);
        }
        else
        {
            scoreText.text = "?";
        }

        scoreText.transform.parent.GetComponent<Image>().color = Tools.GetScoreColor(score);
    }

    public bool isHaveAb(string pName)
    {
        // Returns true only when the bundle file exists under Data.filePath and its local version
        // equals the server's. A missing file or a version mismatch shows a confirm dialog that
        // can start DownAb for it, and returns false, so the caller opens nothing this time.
        bool isHaveAb = false;
        FileInfo fileInfo = new FileInfo(Data.filePath + "/" + pName + ".ab");
        if (!fileInfo.Exists)
        {
            //弹窗弹出是否要下载教程
            CoreEngine.Get.ConfirmDialog(
                "请先下载教程内容",
                () =>
                {
                    CoreEngine.Get.confirmDialog.SetActive(false);
                    //百科下载界面
                    DownloadImage download =
                        PageManager.Get
                            .downloadImage.GetComponentInChildren<DownloadImage>(true);

                    download.gameObject.SetActive(true);
                    download.DownAb(pName);
                    CoreEngine.Get.confirmDialog.SetActive(false);
                },
                () => { CoreEngine.Get.confirmDialog.SetActive(false); }, true);

            isHaveAb = false;
        }
        else
        {
            if (Data.FindVersion(pName).version != Data.serverVersionData.Findversion(pName).version)
            {
                //弹窗弹出是否要更新教程
                CoreEngine.Get.ConfirmDialog(
                    "请先更新教程内容",
                    () =>
                    {
                        CoreEngine.Get.confirmDialog.SetActive(false);
                        //更新界面
                        DownloadImage download =
                            PageManager.Get
                                .downloadImage.GetComponentInChildren<DownloadImage>(true);

                        download.gameObject.SetActive(true);
                        download.DownAb(pName);
                        CoreEngine.Get.confirmDialog.SetActive(false);
                    },
                    () => { CoreEngine.Get.confirmDialog.SetActive(false); }, true);
            }
            else
            {
                isHaveAb = true;
            }
        }

        return isHaveAb;
    }
}
