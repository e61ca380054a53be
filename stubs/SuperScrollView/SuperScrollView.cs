// Stand-in for SuperScrollView, a third-party Unity asset that no registry serves: written from its callers in src/.
// The list view asks its callback for the items of the indexes in view, makes them from its named item prefabs
// (children of its content) and keeps them under its content; nothing is drawn or scrolled on screen.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SuperScrollView
{
    public class LoopListViewItem2 : MonoBehaviour
    {
        public int ItemIndex { get; internal set; } = -1;
        public string ItemPrefabName { get; internal set; }
        public bool IsInitHandlerCalled { get; set; }
        public LoopListView2 ParentListView { get; internal set; }
    }

    public class LoopListView2 : MonoBehaviour
    {
        /// <summary>How many items the view shows at once.</summary>
        public int ViewCount = 10;
        public RectTransform ContainerTrans;
        Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex;
        readonly List<LoopListViewItem2> shown = new List<LoopListViewItem2>();
        readonly Dictionary<string, List<LoopListViewItem2>> pool = new Dictionary<string, List<LoopListViewItem2>>();
        int first;

        public int ItemTotalCount { get; private set; }
        Transform Content => ContainerTrans != null ? (Transform)ContainerTrans : GetComponent<ScrollRect>()?.content ?? transform;

        public void InitListView(int itemTotalCount, Func<LoopListView2, int, LoopListViewItem2> onGetItemByIndex, object initParam = null)
        {
            this.onGetItemByIndex = onGetItemByIndex;
            ItemTotalCount = itemTotalCount;
            first = 0;
            RefreshAllShownItem();
        }

        public void SetListItemCount(int itemCount, bool resetPos = true)
        {
            ItemTotalCount = itemCount;
            if (resetPos) first = 0;
            first = Mathf.Clamp(first, 0, Mathf.Max(0, itemCount - 1));
            RefreshAllShownItem();
        }

        /// <summary>Asks the callback again for every index in view; an index it answers with null is left empty.</summary>
        public void RefreshAllShownItem()
        {
            foreach (var item in shown) Recycle(item);
            shown.Clear();
            if (onGetItemByIndex == null) return;
            for (int i = first; i < Mathf.Min(ItemTotalCount, first + ViewCount); i++)
            {
                var item = onGetItemByIndex(this, i);
                if (item == null) continue;
                item.ItemIndex = i;
                item.ParentListView = this;
                item.transform.SetAsLastSibling();
                shown.Add(item);
            }
        }

        /// <summary>Brings the index into view, as the last one shown when it is past the end.</summary>
        public void MovePanelToItemIndex(int itemIndex, float offset)
        {
            first = Mathf.Clamp(itemIndex - ViewCount + 1, 0, Mathf.Max(0, ItemTotalCount - ViewCount));
            RefreshAllShownItem();
        }

        /// <summary>An item made from the prefab of that name (a child of the content, kept inactive), reused when one is free.</summary>
        public LoopListViewItem2 NewListViewItem(string itemPrefabName)
        {
            if (pool.TryGetValue(itemPrefabName, out var free) && free.Count > 0)
            {
                var reused = free[free.Count - 1];
                free.RemoveAt(free.Count - 1);
                reused.gameObject.SetActive(true);
                return reused;
            }
            var prefab = Content.Find(itemPrefabName) ?? transform.Find(itemPrefabName);
            if (prefab == null) { Debug.LogError("LoopListView2: no item prefab named " + itemPrefabName); return null; }
            var go = Instantiate(prefab.gameObject, Content);
            go.name = itemPrefabName + "(Clone)";
            go.SetActive(true);
            var item = go.GetComponent<LoopListViewItem2>() ?? go.AddComponent<LoopListViewItem2>();
            item.ItemPrefabName = itemPrefabName;
            return item;
        }

        void Recycle(LoopListViewItem2 item)
        {
            item.gameObject.SetActive(false);
            if (!pool.TryGetValue(item.ItemPrefabName ?? "", out var list)) pool[item.ItemPrefabName ?? ""] = list = new List<LoopListViewItem2>();
            list.Add(item);
        }
    }
}
