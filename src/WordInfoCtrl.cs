/*
 * Word detail panel: Init looks the word up, fills its IPA and up to three meanings, and shows the
 * panel. While the panel is enabled, the shared voice module sits in its record area with its
 * buttons shown and recording set to WORD. Disabling returns the module to the Canvas root and
 * sets recording back to SENTENCE.
 */
using static AILayer.AiEngine;
using UnityEngine;
using UnityEngine.UI;

public class WordInfoCtrl : MonoBehaviour
{
    public Text wordText;
    public Text uText;
    public Text eText;
    public Text translateText;
    public Transform recordArea;
    public Transform voiceModule;
    public GameObject collectImageObj;

    AudioClip wordAudioClip;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnEnable()
    {
        voiceModule.SetParent(recordArea);

        CoreEngine.Get.voiceModule.modelButton.SetActive(true);
        CoreEngine.Get.voiceModule.modelStopButton.SetActive(true);
        CoreEngine.Get.voiceModule.replayButton.SetActive(true);
        CoreEngine.Get.voiceModule.replayStopButton.SetActive(true);
        CoreEngine.Get.voiceModule.recordButton.GetComponent<Button>().interactable = true;

        DialogueGame.recordType = RecordType.WORD;
        StartCoroutine(Tools.UpdateLayout(GetComponent<RectTransform>()));
    }

    private void OnDisable()
    {
        voiceModule.SetParent(GameObject.Find("Canvas").transform);
        // As first sibling it is drawn behind the Canvas's other children.
        voiceModule.SetAsFirstSibling();
        DialogueGame.recordType = RecordType.SENTENCE;
    }

    public void Init(string word)
    {
        // The spoken-assessment text is set before the lookup, so it changes even when the word is
        // unknown.
        Chivox.SentText = word;

        wordText.text = word;
        WordData.WordObj wordObj = Data.FindMasterWord(word.ToLower());

        // For an unknown word, the panel's visibility, IPA and meanings stay as they were; only
        // the word text changes.
        if (wordObj == null)
        {
            return;
        }

        translateText.text = "";
        uText.text = wordObj.IPA;

        if (wordObj.c1 != null && wordObj.c1.Trim() != "")
            translateText.text += wordObj.c1;
        // Meanings are joined with line breaks, and only c1 comes without one, so a blank c1
        // leaves a leading break before c2.
        if (wordObj.c2 != null && wordObj.c2.Trim() != "")
            translateText.text += "\n" + wordObj.c2;
        if (wordObj.c3 != null && wordObj.c3.Trim() != "")
            translateText.text += "\n" + wordObj.c3;

        gameObject.SetActive(true);

        if (wordAudioClip == null)
            CoreEngine.Get.voiceModule.modelButton.GetComponent<Button>().interactable = false;
        CoreEngine.Get.voiceModule.replayButton.GetComponent<Button>().interactable = false;

    }

    #region 按钮
    public void OnclectButtonClicked()
    {
        collectImageObj.SetActive(!collectImageObj.activeSelf);
    }
    #endregion
}
