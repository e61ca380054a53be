/*
 * Fills the essay score pane each time it becomes active, reading the evaluation already stored on
 * the manager. When there is no data or response, it leaves the texts as they were. The five part
 * scores pair by index with five labels, and each sentence is listed with its errors beneath it.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// The essay's score pane (shown after the submit, and in review): the total, the comment, one ScoreItem_EssayEvalute a
/// part and the sentences with their errors, from EssayEvaluteManager.Get.essayEvaluteData.
/// </summary>
public class ScorePane_EssayEvalute : MonoBehaviour
{
    public TextMeshProUGUI totalText;
    public TextMeshProUGUI commentText;
    public TextMeshProUGUI detailsText;
    /// <summary>The parts: grammar, lexicon, content, readability, topic.</summary>
    public ScoreItem_EssayEvalute[] scoreItems;

    private void OnEnable()
    {
        EssayEvalute.EssayEvaluteData data = EssayEvaluteManager.Get.essayEvaluteData;
        if (data == null || data.response == null)
        {
            return;
        }
        EssayEvalute.EssayEvaluteData.Response response = data.response;
        totalText.text = response.total_score.ToString();
        commentText.text = response.comment;
        // Order matters here: index i of scores is labeled with index i of names, and the content
        // label goes with origin_score.
        int[] scores = { response.grammar_score, response.lexicon_score, response.origin_score, response.readability_score, response.topic_score };
        string[] names = { "语法", "词汇", "内容", "篇章", "切题" };
        // The loop stops at the shorter array, so extra ScoreItem slots stay untouched and missing
        // ones just drop scores.
        for (int i = 0; i < scoreItems.Length && i < scores.Length; i++)
        {
            scoreItems[i].Init(scores[i], names[i]);
        }
        List<string> lines = new List<string>();
        if (response.details != null)
        {
            foreach (var detail in response.details)
            {
                string line = detail.origin;
                if (detail.errors != null)
                {
                    foreach (var error in detail.errors)
                    {
                        // Each error line is indented two spaces. It holds the source word, then
                        // an arrow and the correction if one is given, then in full-width brackets
                        // the knowledge point's name or, lacking one, the error type. For example,
                        // "go", "went" and type "tense" give "  go → went（tense）".
                        line += "\n  " + error.src_word + (string.IsNullOrEmpty(error.tgt_word) ? "" : " → " + error.tgt_word) + "（" + (error.knowledge != null ? error.knowledge.name : error.error_type) + "）";
                    }
                }
                lines.Add(line);
            }
        }
        detailsText.text = string.Join("\n", lines);
    }
}
