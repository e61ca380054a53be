// Part of the player, the stand-in for Unity's part of running the app: the grammar page of AppMain (GrammarPanel) as
// the scene holds it: the grammar tree (TreeViewControl), the list of points (a Sub2Item template), the maps of the
// two grade bands (MapImage with their MapButtons, zoomed and reset by MapPanel) and the overlay of a map's part
// (AllMapPanel with its SubItem template). The map is art drawn for the grammar content: its buttons are named after
// the points of the shipped grammar lists ("01" a part, "01-02" a topic, "01-01-02" a point of a topic). And the
// unit page's hint that a grammar course unit's lesson was left before its end, with its two buttons.
using System.Collections.Generic;
using Assets.TreeView.Script;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using static Player.SceneParts;

namespace Player
{
    public static class GrammarPages
    {
        /// <summary>The buttons of the primary and junior maps, named as MapButton and GrammarPanel find them.</summary>
        static readonly string[] PrimaryMap = { "01", "01-01", "01-01-01", "01-01-02", "01-02", "02", "02-01" };
        static readonly string[] JuniorMap = { "01", "01-01", "01-01-01" };

        /// <summary>A score badge as the items find it: ScoreImage/ScoreBG (coloured)/Text (TMP).</summary>
        public static TextMeshProUGUI ScoreBadge(Transform parent)
        {
            var image = Go("ScoreImage", parent, false);
            var bg = Add<Image>("ScoreBG", image.transform);
            return Add<TextMeshProUGUI>("Text (TMP)", bg.transform);
        }

        static Sub2Item Sub2ItemTemplate(Transform parent)
        {
            var item = Add<Sub2Item>("Sub2Item", parent, false);
            item.scoreText = ScoreBadge(item.transform);
            Wire(item);
            return item;
        }

        public static void BuildPages(PageManager pages)
        {
            // The download popup, which a point without its package opens, stands ready (shown by the code when asked).
            pages.downloadImage.GetComponentInChildren<DownloadImage>(true).gameObject.SetActive(false);
            pages.downloadImage.SetActive(true);

            var grammar = pages.grammarPanel.GetComponent<GrammarPanel>();
            var at = grammar.transform;
            var canvas = GameObject.Find("Canvas").GetComponent<RectTransform>();

            grammar.sub2Item = Sub2ItemTemplate(grammar.mapListPane);
            grammar.treeView = Add<TreeViewControl>("TreeView", at);

            var mapPanel = Add<MapPanel>("MapPanel", at);
            grammar.mapImage = Add<MapImage>("MapImage", mapPanel.transform);
            grammar.primaryMapImage = Add<MapImage>("PrimaryMapImage", mapPanel.transform);
            foreach (var map in new[] { grammar.mapImage, grammar.primaryMapImage }) map.canvas = canvas;
            mapPanel.imgRect = grammar.mapImage.GetComponent<RectTransform>();
            mapPanel.primaryimgRect = grammar.primaryMapImage.GetComponent<RectTransform>();
            foreach (var (map, names) in new[] { (grammar.primaryMapImage, PrimaryMap), (grammar.mapImage, JuniorMap) })
                foreach (var name in names)
                {
                    var button = Add<MapButton>(name, map.transform);
                    button.isPrimary = map == grammar.primaryMapImage;
                    ScoreBadge(button.transform);
                }

            var all = Add<AllMapPanel>("AllMapPanel", at, false);
            grammar.allMapPanel = all;
            var subItem = Add<SubItem>("SubItem", Go("Content", all.transform).transform, false);
            subItem.scoreText = ScoreBadge(subItem.transform);
            subItem.sub2 = Sub2ItemTemplate(subItem.transform);
            subItem.sub2ItemList = new List<Sub2Item>();
            Wire(subItem);
            all.subItem = subItem;
            Wire(all);

            // The unit page's hint for a grammar course lesson left before its end: go on from where it was left (Yes)
            // or start again (No).
            var units = pages.unitPanel.GetComponent<UnitPanel>();
            Add<Button>("YesButton", units.hintObj.transform).onClick.AddListener(units.onYesButtonClicked);
            Add<Button>("NoButton", units.hintObj.transform).onClick.AddListener(units.onNoButtonClicked);
        }
    }
}
