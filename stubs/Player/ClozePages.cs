// Part of the player, the stand-in for Unity's part of running the app: the AppMain page of the cloze and reading
// records (ClozePanel: its two tabs, the record rows with retake and review, the sort buttons named by their column)
// and its statistics pane (ClozeDataPane: the totals, the month rows that open on their days, and the bar chart). The
// cloze and reading papers' question prefabs are ExaminationScene's.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XCharts;
using static Player.SceneParts;

namespace Player
{
    public static class ClozePages
    {
        /// <summary>Two tabs, each with its mask (shown on the chosen one: the first) and its label.</summary>
        static void Tabs(Component page)
        {
            Set(page, "titButtons", null);
            Wire(page, new Dictionary<string, int> { ["titButtons"] = 2 });
            var tabs = (Button[])page.GetType().GetField("titButtons").GetValue(page);
            for (int i = 0; i < tabs.Length; i++) tabs[i].gameObject.AddComponent<Mask>().showMaskGraphic = i == 0;
        }

        public static void BuildPages(PageManager pages)
        {
            var cloze = pages.clozePanel.GetComponent<ClozePanel>();
            Tabs(cloze);
            Add<TextMeshProUGUI>("Text", cloze.noImage.transform);

            // The records: a row template (name, date, time, score, then retake and review) and the sort buttons.
            var list = Go("Content", cloze.scoreScroll.transform);
            var row = Add<ClozeRexordItem>("clozeRexordItem", list.transform);
            foreach (var column in new[] { "Name", "Date", "Time", "Score" }) Add<TextMeshProUGUI>(column, row.transform);
            Wire(row);
            cloze.clozeRexordItem = row;
            var sort = Go("Sort", cloze.scoreScroll.transform);
            for (int i = 0; i < 4; i++)
            {
                var button = Add<Button>(i.ToString(), sort.transform);
                button.gameObject.AddComponent<Image>();
                Add<Image>("Image", button.transform, false);
                button.onClick.AddListener(() => cloze.Sort(button.gameObject));
            }
            Object.Destroy(cloze.sortObj);
            cloze.sortObj = sort.transform.Find("0").gameObject;

            // The statistics: the totals, the month rows with their day rows, the chart.
            cloze.dataPane.SetActive(false);
            var data = cloze.dataPane.AddComponent<ClozeDataPane>();
            data.clozePanel = cloze;
            Tabs(data);
            Wire(data);
            data.chartImage.SetActive(false);
            var month = Add<ClozeMonthItem>("clozeMonthItem", Go("List", data.formImage.transform).transform);
            Wire(month);
            month.closeImage.SetActive(false);
            Destroy(month.dayItem);
            month.dayItem = Go("dayItem", Go("Days", month.transform).transform, false);
            foreach (var column in new[] { "Date", "Count", "Rate" }) Add<TextMeshProUGUI>(column, month.dayItem.transform);
            data.clozeMonthItem = month;
        }

        static void Destroy(GameObject go) => Object.Destroy(go);
    }
}
