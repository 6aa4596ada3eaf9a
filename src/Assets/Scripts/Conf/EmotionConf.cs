/*
 * Row types for the emotion event tables: each constructor reads named columns from a decoded JSON
 * object and parses the numeric ones as integers through their string form.
 */
using System.Collections;

namespace HeadMaster.Conf
{
    // 情绪事件计算
    public class EmotionEcalc
    {
        public int id;                              /* 事件编号 */
        public int down_limit;                      /* 情绪下限 */
        public int up_limit;                        /* 情绪上限 */
        public int rate;                            /* 触发概率（百分比） */
        public int keep_down;                       /* 冷却天数下限 */
        public int keep_up;                         /* 冷却天数上限 */

        /// <summary>
        /// Every listed column is required. A missing column makes ToString throw
        /// NullReferenceException, and text that is not an integer makes int.Parse throw
        /// FormatException; ConfManager.Rows reports either one with the table name and row number.
        /// </summary>
        public EmotionEcalc(Hashtable table)
        {
            id = int.Parse(table["id"].ToString());
            down_limit = int.Parse(table["down_limit"].ToString());
            up_limit = int.Parse(table["up_limit"].ToString());
            rate = int.Parse(table["rate"].ToString());
            keep_down = int.Parse(table["keep_down"].ToString());
            keep_up = int.Parse(table["keep_up"].ToString());
        }
    }

    // 情绪事件信息
    public class EmotionEinfo
    {
        public int id;                              /* 事件编号 */
        public string name;                         /* 事件名称（处理器键名） */
        public int pub_change;                      /* 公共经费变化 */
        public int std_change;                      /* 学习点数变化 */
        public int qua_change;                      /* 素质点数变化 */

        public EmotionEinfo(Hashtable table)
        {
            id = int.Parse(table["id"].ToString());
            // The name is kept as text, and a missing name column throws in the same way as the
            // integer columns.
            name = table["name"].ToString();
            pub_change = int.Parse(table["pub_change"].ToString());
            std_change = int.Parse(table["std_change"].ToString());
            qua_change = int.Parse(table["qua_change"].ToString());
        }
    }
}
