/*
 * Holds one sentence or word slot. SetSentence fills the speaker, sentence and item texts, stores
 * the slot's sentenceid, gives the tile above itemText its id and optional sound, and returns that
 * tile.
 */
using UnityEngine;
using UnityEngine.UI;

public class SentenceCtrl : MonoBehaviour
{
    public Text sentenceText;
    public Text itemText;
    public Text speakerText;
    public int sentenceid;
    /// <summary>
    /// True when the tile here matches sentenceid; DragUI updates it on drops.
    /// </summary>
    public bool isCorrect;
    string sign;

    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public DragUI SetSentence(string line, string speaker, int sid, string s2, int id, string soundid = null)
    {
        DragUI dragUI = null;
        if (line != null)
        {
            if (speakerText != null)
            {
                speakerText.text = speaker + ": ";
            }

            if (sentenceText != null)
            {
                // Tabs, newlines and literal \p markers are removed before display.
                string line2 = line.Replace("\t", "");
                line2 = line2.Replace("\n", "");
                line2 = line2.Replace("\\p", "");
                sentenceText.text = line2;
                // sentenceid is set only when line is non-null and sentenceText exists.
                sentenceid = sid;
            }
        }
        
        if (s2 != null && itemText != null)
        {
            string s3 = s2.Replace("\t", "").Replace("\\p", ""); ;
            s3 = s3.Replace("\n", "");
            s3 = s3.Replace("\\p", "");
            itemText.text = s3;
            // The tile is the parent of itemText; null is returned when s2 or itemText is missing.
            dragUI = itemText.transform.parent.GetComponent<DragUI>();
            dragUI.id = id;
        }

        if (soundid != null)
        {
            itemText.transform.parent.GetComponent<DragUI>().soundid = soundid;
        }
        
        // Only ever sets true here; a mismatch leaves the previous value.
        if (sid == id)
        {
            isCorrect = true;
        }
        return dragUI;
    }
}
