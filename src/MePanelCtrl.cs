/*
 * Shows the user's portrait, name and account. Two tab buttons switch between a basic information
 * panel and a knowledge graph panel, starting on the knowledge graph.
 */
using UnityEngine;
using UnityEngine.UI;

public class MePanelCtrl : MonoBehaviour
{
    public Button basicsInformationButton;
    public Button knowledgeGraphButton;
    public GameObject basicsInformationPanel;
    public GameObject knowledgeGraphPanel;
    public RawImage raw;
    public Text nameText;
    public Text accountText;
    // Start is called before the first frame update
    void Start()
    {
        Init();
        // Unity object truthiness: the portrait is applied only when raw is assigned and
        // UserPortrait is a live texture.
        if (raw && WebTools.UserPortrait)
        {
            raw.texture = WebTools.UserPortrait;
        }
        if (Data.loginData != null)
        {
            nameText.text = Data.loginData.data.username;
            accountText.text = Data.loginData.data.account;
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    void Init()
    {
        // A button's "Image" child is shown while that button's panel is hidden, which marks the
        // tab that is not selected.
        basicsInformationButton.transform.Find("Image").gameObject.SetActive(true);
        knowledgeGraphButton.transform.Find("Image").gameObject.SetActive(false);
        basicsInformationPanel.SetActive(false);
        knowledgeGraphPanel.SetActive(true);

        // Clearing listeners first keeps a repeated Init from adding a second handler per click.
        basicsInformationButton.onClick.RemoveAllListeners();
        knowledgeGraphButton.onClick.RemoveAllListeners();
        basicsInformationButton.onClick.AddListener(() =>
        {
            basicsInformationButton.transform.Find("Image").gameObject.SetActive(false);
            knowledgeGraphButton.transform.Find("Image").gameObject.SetActive(true);
            basicsInformationPanel.SetActive(true);
            knowledgeGraphPanel.SetActive(false);
        });
        knowledgeGraphButton.onClick.AddListener(() =>
        {
            basicsInformationButton.transform.Find("Image").gameObject.SetActive(true);
            knowledgeGraphButton.transform.Find("Image").gameObject.SetActive(false);
            basicsInformationPanel.SetActive(false);
            knowledgeGraphPanel.SetActive(true);
        });
    }
}
