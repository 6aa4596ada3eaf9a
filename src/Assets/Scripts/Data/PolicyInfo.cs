/*
 * Tracks which school policies are present, mapping each policy id to its remaining days. Init
 * enables every configured policy whose show value is 0 with its configured day count, and
 * DayHandle counts positive entries down, removing each one when it reaches zero. GetEffect sums
 * the configured effect of every present policy.
 */
using System.Collections;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Base;

namespace HeadMaster.Data
{
    public class PolicyInfo : CommonInfo
    {
        public event RefreshEvent OnDataRefresh;
        /// <summary>
        /// An entry stored with 0 or fewer days is never ticked, so it stays until DelPolicy
        /// removes it.
        /// </summary>
        private Dictionary<int, int> _policy_dict;

        public PolicyInfo(SchoolInfo school) : base(school)
        {
            _policy_dict = new Dictionary<int, int> ();
        }

        public bool HasExist(int id)
        {
            return _policy_dict.ContainsKey (id);
        }

        /// <summary>
        /// An absent id and one stored with 0 both return 0; HasExist tells them apart.
        /// </summary>
        public int GetPolicy(int id)
        {
            if (!_policy_dict.ContainsKey (id)) {
                return 0;
            }
            return _policy_dict [id];
        }

        public void DelPolicy(int id)
        {
            _policy_dict.Remove (id);
        }

        public void SetPolicy(int id, int day)
        {
            _policy_dict [id] = day;
        }

        // 完成政策效果计算
        public float GetEffect(int id)
        {
            float result = 0.0f;
            SchoolPolicy conf;
            foreach (int key in _policy_dict.Keys) {
                conf = ConfManager.Instance.SchoolPolicy2s [key];
                result += conf.GetEffect (id);
            }
            return result;
        }

        protected override void DayHandle()
        {
            bool flag = false;
            // Keys are collected first so that changing and removing entries does not disturb the
            // enumeration. The refresh event fires only when at least one countdown ran.
            List<int> updlist = new List<int> ();
            foreach (int key in _policy_dict.Keys) {
                if (_policy_dict [key] > 0) {
                    updlist.Add (key);
                    flag = true;
                }
            }
            foreach (int key in updlist) {
                _policy_dict [key]--;
                if (_policy_dict [key] == 0) {
                    _policy_dict.Remove (key);
                }
            }
            if (flag) {
                DoRefreshEvent (OnDataRefresh);
            }
        }

        private void Reset()
        {
            _policy_dict.Clear ();
        }

        /// <summary>
        /// A new game starts with exactly the configured policies whose show value is 0.
        /// </summary>
        public override void Init()
        {
            Reset ();
            foreach (SchoolPolicy conf in ConfManager.Instance.SchoolPolicy2s.Values) {
                if (conf.show == 0) {
                    _policy_dict [conf.id] = conf.day;
                }
            }
        }

        public override void Init(Hashtable table)
        {
            Reset ();
            if (table == null) {
                return;
            }
            if (table.ContainsKey ("policy")) {
                // Loads the saved id-to-days map; nothing is loaded when the key is absent.
                HashCodeTool.Decode (table ["policy"] as Hashtable, _policy_dict);
            }
        }

        public override Hashtable Pack()
        {
            return new Hashtable () {
                {"policy", HashCodeTool.Encode (_policy_dict)},
            };
        }
    }
}
