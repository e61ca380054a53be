// Stand-in for the TreeView asset's TreeViewControl and TreeViewItem, a third-party Unity asset that no registry
// serves (src/Assets/TreeView holds the rest of it, so these files are compiled with src/): written from their
// callers. The control builds one item object per data row under its parent's item, keeps which items are
// expanded, shows the children of expanded items only, and reports a click on an item.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.TreeView.Script
{
    public class TreeViewItem : MonoBehaviour
    {
        public TreeViewData Data { get; internal set; }
        /// <summary>The item's label.</summary>
        public Text text;
        public List<TreeViewItem> _children = new List<TreeViewItem>();
        public TreeViewItem _parent;
        public TreeViewControl Control { get; internal set; }
        public bool IsExpanding { get; private set; }

        public void SetExpanding(bool expanding) => IsExpanding = expanding;

        /// <summary>A click on the item: it opens or closes and the control reports it.</summary>
        public void ClickItem()
        {
            SetExpanding(!IsExpanding);
            Control.RefreshTreeView();
            Control.RaiseClick(gameObject);
        }
    }

    public class TreeViewControl : MonoBehaviour
    {
        /// <summary>The rows of the tree; a row whose ParentId is no row's Id is a root.</summary>
        public List<TreeViewData> Data = new List<TreeViewData>();
        public GameObject Template;
        public Dictionary<int, TreeViewItem> treeViewItems = new Dictionary<int, TreeViewItem>();
        public event Action<GameObject> ClickItemEvent;

        internal void RaiseClick(GameObject item) => ClickItemEvent?.Invoke(item);

        /// <summary>Makes the items of the rows anew, all closed.</summary>
        public void GenerateTreeView()
        {
            foreach (var item in treeViewItems.Values) if (item != null) Destroy(item.gameObject);
            treeViewItems.Clear();
            foreach (var row in Data)
            {
                var go = Template != null ? Instantiate(Template, transform) : new GameObject(row.Name, typeof(RectTransform));
                go.name = row.Name;
                go.transform.SetParent(transform, false);
                var text = go.GetComponentInChildren<Text>(true);
                if (text != null) text.text = row.Name;
                var item = go.GetComponent<TreeViewItem>() ?? go.AddComponent<TreeViewItem>();
                item.text = text;
                item.Data = row;
                item.Control = this;
                treeViewItems[row.Id] = item;
            }
            foreach (var item in treeViewItems.Values)
            {
                item._children.Clear();
                item._parent = null;
            }
            foreach (var item in treeViewItems.Values)
                if (treeViewItems.TryGetValue(item.Data.ParentId, out var parent) && parent != item)
                {
                    item._parent = parent;
                    parent._children.Add(item);
                }
            RefreshTreeView();
        }

        public void SetIsExpand(bool expand)
        {
            foreach (var item in treeViewItems.Values) item.SetExpanding(expand);
        }

        /// <summary>Applies the items' expand states to what is shown.</summary>
        public void RefreshExpand() => RefreshTreeView();

        /// <summary>Shows the roots and, below each expanded item, its children, in tree order.</summary>
        public void RefreshTreeView()
        {
            int index = 0;
            foreach (var root in treeViewItems.Values.Where(i => i._parent == null).ToList()) Show(root, true, ref index);
        }

        void Show(TreeViewItem item, bool visible, ref int index)
        {
            item.gameObject.SetActive(visible);
            if (visible) item.transform.SetSiblingIndex(index++);
            foreach (var child in item._children) Show(child, visible && item.IsExpanding, ref index);
        }
    }
}
