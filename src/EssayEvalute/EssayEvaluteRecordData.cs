namespace EssayEvalute
{
    [System.Serializable]
    public class EssayEvaluteRecordData
    {
        public int id;//记录ID
        public int titleid;//题目ID

        public string tpName;//题目名称
        /// <summary>
        /// Stored as a float, unlike the integer scores in EssayEvaluteData.
        /// </summary>
        public float score;//分数
        public int spendTime;//耗时
        public string date;//时间
    }
}
