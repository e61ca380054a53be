using UnityEngine;

namespace CrossWord
{
    /// <summary>
    /// 字母类
    /// 记录 数据
    /// </summary>
    public class CLetter
    {
        /// <summary>
        /// 字母
        /// </summary>
        public char ID;

        /// <summary>
        /// 字母的位置
        /// </summary>
        public Vector2 Point;

        /// <summary>
        /// 所在的横
        /// </summary>
        public CWord WordH;

        /// <summary>
        /// 所在的竖
        /// </summary>
        public CWord WordS;

        /// <summary>
        /// 记录横向位置
        /// </summary>
        public int IndexH;

        /// <summary>
        /// 记录竖向位置
        /// </summary>
        public int IndexS;

        /// <summary>
        /// 上下左右
        /// </summary>
        public CLetter Left, Right, Up, Down;

        /// <summary>
        /// Point is in grid cells, one unit per letter, as CWord lays them out. Word links and
        /// neighbour links stay null until CWord.Instan sets them.
        /// </summary>
        public CLetter(char Id, Vector2 point)
        {
            this.ID = Id;
            this.Point = point;
        }

        /// <summary>
        /// 设置横向
        /// </summary>
        public void SetHword(CWord word, int Index)
        {
            WordH = word;
        }

        /// <summary>
        /// 竖向
        /// </summary>
        public void SetSword(CWord word, int Index)
        {
            WordS = word;
        }

        /// <summary>
        /// 记录左
        /// </summary>
        public string LId = "";

        /// <summary>
        /// 记录右
        /// </summary>
        public string RId = "";

        /// <summary>
        /// 记录上
        /// </summary>
        public string UId = "";

        /// <summary>
        /// 记录下
        /// </summary>
        public string DId = "";

        /// <summary>
        /// 检测是不是用过
        /// </summary>
        public bool Use = false;
    }
}
