/*
 * Tracks which sponsors the school has as a set of sponsor ids, with each dictionary value written
 * as 0 by AddCorpor. GetEffect adds up one effect type across the config entries of all present
 * sponsors. Init clears the set, Init(table) restores it from the "corpor" entry through
 * HashCodeTool, and Pack writes that entry.
 */
using HeadMaster.Base;
using HeadMaster.Conf;
using System.Collections;
using System.Collections.Generic;

namespace HeadMaster.Data
{
    public class CorporInfo : CommonInfo
    {
        // 赞助商
        private Dictionary<int, int> _corpor_dict;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="school">学校数据</param>
        public CorporInfo(SchoolInfo school) : base(school)
        {
            _corpor_dict = new Dictionary<int, int>();
        }

        /// <summary>
        /// 判断是否存在
        /// </summary>
        /// <param name="id">赞助商id</param>
        /// <returns>True/False</returns>
        public bool HasExist(int id)
        {
            return _corpor_dict.ContainsKey(id);
        }

        /// <summary>
        /// 移除赞助商
        /// </summary>
        /// <param name="id">id</param>
        public void DelCorpor(int id)
        {
            // Removing an id that is not present does nothing.
            _corpor_dict.Remove(id);
        }

        /// <summary>
        /// 添加赞助商
        /// </summary>
        /// <param name="id">id</param>
        public void AddCorpor(int id)
        {
            // Adding an id that is already present keeps a single entry and resets its value to 0.
            _corpor_dict[id] = 0;
        }

        /// <summary>
        /// 获取赞助商特效
        /// </summary>
        /// <param name="id">类型</param>
        /// <returns></returns>
        public float GetEffect(int id)
        {
            float value = 0;

            // Each stored id is looked up in SchoolCorpors with no presence check and its effect
            // is summed; for example, two sponsors giving 0.1 and 0.05 for the requested type
            // yield 0.15, and no sponsors yield 0.
            foreach (var item in _corpor_dict)
            {
                var data = ConfManager.Instance.SchoolCorpors[item.Key];
                value += data.GetEffect(id);
            }

            return value;
        }

        #region Info Func

        // 初始化
        private void Reset()
        {
            _corpor_dict.Clear();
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
            
            if (table.ContainsKey("corpor"))
            {
                HashCodeTool.Decode(table["corpor"] as Hashtable, _corpor_dict);
            }
        }

        // 数据打包
        public override Hashtable Pack()
        {
            return new Hashtable()
            {
                ["corpor"] = HashCodeTool.Encode(_corpor_dict)
            };
        }

        #endregion
    }
}
