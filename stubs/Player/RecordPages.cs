// Part of the player, the stand-in for Unity's part of running the app: the records of the Me page's first tab
// (MePanel.panes[0], the tab the page opens on): the mastery panes (IpaPane, the sounds' score out of 4400; MePane, the
// weak words of listening, reading and speaking with their WordImage template) and the spoken words (WordListCtrl with
// its ten WordDictItem slots, each with its ProChart bar).
using System.Linq;
using CP.ProChart;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class RecordPages
    {
        /// <summary>The records of the Me page's first tab (called by the Me page's builder once it made its tabs).</summary>
        public static void BuildMeRecords(Transform tab)
        {

            var ipa = Add<IpaPane>("IpaPane", tab, false);
            Wire(ipa);
            ipa.gameObject.SetActive(true);

            var weak = Go("MePane", tab, false);
            var mePane = weak.AddComponent<MePane>();
            Wire(mePane);
            mePane.wordImage = WordImage(weak.transform);
            weak.SetActive(true);

            var list = Add<WordListCtrl>("WordListCtrl", tab, false);
            list.WordDicItemList = Enumerable.Range(0, 10).Select(i => WordDictItem(i, list.transform)).ToList();
            list.gameObject.SetActive(true);
        }

        /// <summary>A weak word's template (hidden; MePane shows its copies): word, sounds, meaning and its button.</summary>
        static WordImage WordImage(Transform parent)
        {
            var word = Add<WordImage>("wordImage", parent, false);
            word.wordText = Add<TextMeshProUGUI>("wordText", word.transform);
            word.ipaText = Add<TextMeshProUGUI>("ipaText", word.transform);
            word.c1Text = Add<TextMeshProUGUI>("c1Text", word.transform);
            word.buttonImage = word.gameObject.AddComponent<Image>();
            word.gameObject.AddComponent<Button>().onClick.AddListener(word.onButtonClicked);
            return word;
        }

        /// <summary>A spoken word's slot: the word, its score and times spoken, the icon and the score's bar.</summary>
        static Transform WordDictItem(int index, Transform parent)
        {
            var item = Add<WordDictItem>("WordDictItem" + index, parent);
            Wire(item);
            item.wordBarChart = Add<BarChart>("wordBarChart", item.transform);
            item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnItemClicked);
            return item.transform;
        }
    }
}
