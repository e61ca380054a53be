/*
 * Plain record for one tree node, linked to its parent node through ParentId.
 */
namespace Assets.TreeView.Script
{
    public class TreeViewData
    {
        public int Id;
        public string Name;
        public int ParentId;
        public int UnitId;
        public string GrammarName;
    }
}
