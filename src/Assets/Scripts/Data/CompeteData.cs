/*
 * Counts competition awards won, keyed by award type. AddCount accumulates a count per award id
 * and GetCount reads it back, giving 0 for ids never added. Init clears the counts, Init(table)
 * restores them from the "awarddict" entry through HashCodeTool, and Pack writes that entry.
 * Unlike the CommonInfo classes, it takes no school and does not react to day or month changes.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Data
{
    /// <summary>
    /// 竞赛项目数据
    /// </summary>
    public class CTestData : BasicInfo
    {
        // 获奖数量
        private Dictionary<int, int> _award_dict;

        /// <summary>
        /// 构造
        /// </summary>
        public CTestData()
        {
            _award_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// 添加得奖数量
        /// </summary>
        /// <param name="award_id">获奖类型</param>
        /// <param name="count">数量</param>
        public void AddCount(int award_id, int count)
        {
            // The first count for an id is stored as given and later ones are added, so a negative
            // count lowers the total.
            if (_award_dict.ContainsKey(award_id))
            {
                _award_dict[award_id] += count;
            }
            else
            {
                _award_dict[award_id] = count;
            }
        }

        /// <summary>
        /// 获取获奖数量
        /// </summary>
        /// <param name="award_id">获奖类型</param>
        /// <returns></returns>
        public int GetCount(int award_id)
        {
            // Ids never added read as 0 instead of failing the dictionary lookup.
            if (_award_dict.ContainsKey(award_id))
            {
                return _award_dict[award_id];
            }

            return 0;
        }


        #region Info Func

        private void Reset()
        {
            _award_dict.Clear();
        }

        // 初始化
        public override void Init()
        {
            Reset();
        }

        // 初始化
        public override void Init(Hashtable table)
        {
            Reset();

            if (table == null)
            {
                return;
            }

            // Without the key the counts stay empty after Reset.
            if (table.ContainsKey("awarddict"))
            {
                HashCodeTool.Decode(table["awarddict"] as Hashtable, _award_dict);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            return new Hashtable()
            {
                ["awarddict"] = HashCodeTool.Encode(_award_dict)
            };
        }

        #endregion
    }
}
