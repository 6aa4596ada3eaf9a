/*
 * Owns every facility, grouped by kind and then by build ident. BuildHardware and UpgradeHardware
 * start countdowns, and DayHandle advances them; any progress fires one refresh event and a
 * prestige recalculation. MonthHandle warns when the capacity of required kinds falls short of the
 * student or teacher headcount. GetEffect blends the per-level effects by how many people each
 * level's facilities can hold, and CalcPrestige matches weighted facility counts against prestige
 * tiers. The ident counter is saved, so idents issued after loading do not collide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using HeadMaster.Conf;

namespace HeadMaster.Data
{
    public class HardwareInfo : CommonInfo
    {
        /// <summary>
        /// The last ident issued; it is pre-incremented, so the first facility gets 1.
        /// </summary>
        private int _build_ident; // 建造标识
        /// <summary>
        /// The outer key is the facility kind and the inner key is the facility's ident.
        /// </summary>
        private Dictionary<int, Dictionary<int, HardwareData>> _hardware_dict; // 硬件列表

        public event RefreshEvent OnDataRefresh;
        public event PromptEvent OnHardwarePrompt;

        public HardwareInfo(SchoolInfo school) : base(school)
        {
            _build_ident = 0;
            _hardware_dict = new Dictionary<int, Dictionary<int, HardwareData>> ();
        }

        public Dictionary<int, Dictionary<int, HardwareData>> HardwareDict
        {
            get { 
                return _hardware_dict;
                
            }
        }

        // 返回这个月设备维护花费
        public int GetKeepFee()
        {
            int cost = 0;
            foreach (Dictionary<int, HardwareData> dict in _hardware_dict.Values) {
                foreach (HardwareData data in dict.Values) {
                    if (data.State != HardwareState.Build) {
                        cost += ConfManager.Instance.HardwareKinds [data.Kind].HardwareLevels [data.Level].keep_cost;
                    }
                }
            }
            return cost;
        }

        // 计算硬件带来的学校声望
        public int CalcPrestige()
        {
            int totalcount = 0;

            Dictionary<int, Dictionary<int, int>> countdic = new Dictionary<int, Dictionary<int, int>> ();
            HardwareKind hkconf;
            int level = 0;
            foreach (int kind in ConfManager.Instance.HardwareKinds.Keys) {
                totalcount = 0;
                hkconf = ConfManager.Instance.HardwareKinds [kind];
                countdic [hkconf.kind] = new Dictionary<int, int> ();
                // Walks each kind's Levels from the last entry to the first. Each level's weighted
                // count is its own built count plus twice the weighted count of the entry after
                // it. For example, counts 4, 1 and 2 for Levels [1, 2, 3] give 2, then 1 + 4 = 5,
                // then 4 + 10 = 14.
                level = hkconf.Levels.Count - 1;
                for (; level >= 0; level--) {
                    int curlevel = hkconf.Levels [level];
                    countdic [hkconf.kind] [curlevel] = GetHardwareCount (hkconf.kind, curlevel) + totalcount * 2;
                    totalcount = countdic [hkconf.kind] [curlevel];
                }
            }
            bool match = true;
            foreach (PrestigeHardware conf in ConfManager.Instance.PrestigeHardwares) {
                match = true;
                level = 0;
                // A tier matches only if, for every kind it lists, each required count per level
                // is at or below the weighted count.
                for (; level < conf.kinds.Count; level++) {
                    foreach (int curlevel in conf.counts.Keys) {
                        if (conf.counts [curlevel][level] > countdic [conf.kinds [level]] [curlevel]) {
                            match = false;
                            break;
                        }
                    }
                    if (!match) {
                        break;
                    }
                }
                if (match) {
                    return conf.prestige;
                }
            }
            return 0;
        }

        // 完成效果计算
        public float GetEffect(int id)
        {
            float result = 0.0f;
            HardwareLevel hlconf;
            int count = 0;
            int levelcount = 0;
            int total = 0;
            if (id == (int)EffectType.TeachGrow0R) {
                total = _school_info.TeacherInfo.TotalCount;
            } else {
                total = _school_info.StudentInfo.ActiveCount;
            }
            foreach (HardwareKind hkconf in ConfManager.Instance.HardwareKinds.Values) {
                count = total;
                // Fills people from the last entry of Levels toward the first. Each level covers
                // capacity × its built count, and its effect is weighted by the share it covers.
                // For example, with 100 people, capacity 40, one facility at the last level and
                // five at the next, the shares are 40/100 and 60/100. People left uncovered add
                // nothing.
                for (int level = hkconf.Levels.Count - 1; level >= 0; level--) {
                    hlconf = hkconf.HardwareLevels [hkconf.Levels [level]];
                    // A kind with no positive capacity, or a total of 0, gets the full effect of
                    // its last-listed level; this also avoids dividing by zero.
                    if (hkconf.capacity <= 0 || count == 0) {
                        result += hlconf.GetEffect (id);
                        break;
                    }
                    levelcount = hkconf.capacity * GetHardwareCount (hlconf.kind, hlconf.level);
                    if (levelcount >= count) {
                        result += hlconf.GetEffect (id) * count / total;
                        break;
                    }
                    result += hlconf.GetEffect (id) * levelcount / total;
                    count -= levelcount;
                }
            }
            return result;
        }

        // 获取指定类型和等级的设施数量
        public int GetHardwareCount(int kind, int level, bool flag = false)
        {
            if (!_hardware_dict.ContainsKey (kind)) {
                return 0;
            }
            int count = 0;
            foreach (HardwareData data in _hardware_dict[kind].Values) {
                if (level == data.Level) {
                    if (flag || data.State != HardwareState.Build) {
                        count++;
                    }
                }
            }
            return count;
        }

        // 根据类型和标识获取设施
        public HardwareData GetHardware(int kind, int ident)
        {
            if (!_hardware_dict.ContainsKey (kind)) {
                return null;
            }
            if (!_hardware_dict [kind].ContainsKey (ident)) {
                return null;
            }
            return _hardware_dict [kind] [ident];
        }

        // 建造指定类型的硬件
        public bool BuildHardware(int kind, int level)
        {
            if (!_hardware_dict.ContainsKey (kind)) {
                _hardware_dict [kind] = new Dictionary<int, HardwareData> ();
            }
            HardwareData data = new HardwareData (++_build_ident, kind, level, HardwareState.Build, ConfManager.Instance.HardwareKinds [kind].HardwareLevels [level].build_day);
            _hardware_dict [kind] [data.Ident] = data;
            return true;
        }

        // 拆除指定类型的硬件
        public bool DestroyHardware(int kind, int ident)
        {
            if (!_hardware_dict.ContainsKey (kind)) {
                return false;
            }
            bool flag = _hardware_dict [kind].Remove (ident);
            if (flag) {
                _school_info.CalcPrestige ();
            }
            return flag;
        }

        // 升级指定类型的硬件
        public bool UpgradeHardware(int kind, int ident)
        {
            if (!_hardware_dict.ContainsKey (kind)) {
                return false;
            }
            if (!_hardware_dict [kind].ContainsKey (ident)) {
                return false;
            }
            HardwareData data = _hardware_dict [kind] [ident];
            if (data.State != HardwareState.Normal) {
                return false;
            }
            data.State = HardwareState.Upgrade;
            data.Days = ConfManager.Instance.HardwareKinds [kind].HardwareLevels [data.Level].upgrade_day;
            return true;
        }

        /// <summary>
        /// Ticks every facility, but raises at most one refresh event and one prestige
        /// recalculation per day.
        /// </summary>
        protected override void DayHandle()
        {
            bool flag = false;
            foreach (Dictionary<int, HardwareData> dict in _hardware_dict.Values) {
                foreach (HardwareData data in dict.Values) {
                    if (data.RefreshDay ()) {
                        flag = true;
                    }
                }
            }
            if (flag) {
                DoRefreshEvent (OnDataRefresh);
                _school_info.CalcPrestige ();
            }
        }

        /// <summary>
        /// Kinds with must 0 or negative capacity are skipped. Capacity includes facilities under
        /// construction, because flag is true. Kind 2 is compared with the teacher count and every
        /// other kind with the active student count, and a shortfall raises the HardwareWarn prompt
        /// with the kind's name.
        /// </summary>
        protected override void MonthHandle()
        {
            int count = 0;
            int studentcount = _school_info.StudentInfo.ActiveCount;
            int teachercount = _school_info.TeacherInfo.TotalCount;
            foreach (HardwareKind conf in ConfManager.Instance.HardwareKinds.Values) {
                if (conf.must == 0 || conf.capacity < 0) {
                    continue;
                }
                count = 0;
                foreach (HardwareLevel item in conf.HardwareLevels.Values) {
                    count += conf.capacity * GetHardwareCount (conf.kind, item.level, true);
                }
                if (conf.kind == 2 && count < teachercount) {
                    DoPromptEvent (OnHardwarePrompt, String.Format (ConfManager.Instance.PromptKeys ["HardwareWarn"], conf.name));
                    continue;
                }
                if (conf.kind != 2 && count < studentcount) {
                    DoPromptEvent (OnHardwarePrompt, String.Format (ConfManager.Instance.PromptKeys ["HardwareWarn"], conf.name));
                    continue;
                }
            }
        }

        private void Reset()
        {
            _build_ident = 0;
            _hardware_dict.Clear ();
        }

        /// <summary>
        /// Creates the configured starting facilities in Normal state with zero days, so they count
        /// immediately.
        /// </summary>
        public override void Init()
        {
            Reset ();
            HardwareData data;
            foreach (HardwareInit conf in ConfManager.Instance.HardwareInits) {
                for (int i = 0; i < conf.count; i++) {
                    data = new HardwareData (++_build_ident, conf.kind, conf.level);
                    if (!_hardware_dict.ContainsKey (data.Kind)) {
                        _hardware_dict [data.Kind] = new Dictionary<int, HardwareData> ();
                    }
                    _hardware_dict [data.Kind] [data.Ident] = data;
                }
            }
        }

        public override void Init(Hashtable table)
        {
            Reset ();
            if (table == null) {
                return;
            }
            // Restoring the ident counter keeps new builds from reusing saved idents.
            _build_ident = !table.ContainsKey ("ident") ? _build_ident : Int32.Parse (table ["ident"].ToString ());
            if (table.ContainsKey ("hardware")) {
                HardwareData data;
                // Rebuilds the kind grouping from the flat saved list, using each entry's own kind
                // and ident.
                foreach (object item in table["hardware"] as ArrayList) {
                    data = new HardwareData ();
                    data.Init (item as Hashtable);
                    if (!_hardware_dict.ContainsKey (data.Kind)) {
                        _hardware_dict [data.Kind] = new Dictionary<int, HardwareData> ();
                    }
                    _hardware_dict [data.Kind] [data.Ident] = data;
                }
            }
        }

        /// <summary>
        /// Flattens the grouping into a single list; Init(table) regroups it by kind on load.
        /// </summary>
        public override Hashtable Pack()
        {
            ArrayList hardarr = new ArrayList ();
            Hashtable info = new Hashtable ();
            info ["ident"] = _build_ident;
            foreach (Dictionary<int, HardwareData> item in _hardware_dict.Values) {
                foreach (HardwareData data in item.Values) {
                    hardarr.Add (data.Pack ());
                }
            }
            info ["hardware"] = hardarr;
            return info;
        }
    }
}
