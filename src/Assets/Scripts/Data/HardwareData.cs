/*
 * Represents one facility instance: its ident, kind, level, remaining days and state. RefreshDay
 * advances a pending build or upgrade by one day and, on the last day, returns the facility to
 * Normal; an upgrade also raises its level. CanUpgrade checks only whether configuration defines
 * the next level for this kind. Init(table) and Pack round-trip the same keys, with the state
 * stored as an int.
 */
using System;
using System.Collections;
using HeadMaster.Conf;
using UnityEngine;

namespace HeadMaster.Data
{
    public class HardwareData : BasicInfo
    {
        private int _ident; // 硬件标识
        private int _kind; // 硬件类别
        private int _level; // 硬件等级
        /// <summary>
        /// Days left on the current build or upgrade; 0 means no countdown is running.
        /// </summary>
        private int _days; // 还剩多少天
        private HardwareState _state; // 硬件状态

        public HardwareData()
        {
            _days = 0;
            _kind = 0;
            _level = 0;
            _ident = 0;
            _state = HardwareState.Normal;
        }

        public HardwareData(int ident, int kind, int level)
        {
            _days = 0;
            _kind = kind;
            _level = level;
            _ident = ident;
            _state = HardwareState.Normal;
        }

        /// <summary>
        /// Used for a new build, which starts in Build state with the level's build_day countdown.
        /// </summary>
        public HardwareData(int ident, int kind, int level, HardwareState state, int days)
        {
            _days = days;
            _kind = kind;
            _ident = ident;
            _level = level;
            _state = state;
        }

        public int Ident
        {
            get { 
                return _ident;
            }
        }

        public int Kind
        {
            get { 
                return _kind;
            }
        }

        public int Level
        {
            get { 
                return _level;
            }
        }

        public int Days
        {
            get { 
                return _days;
            }
            set { 
                _days = value;
            }
        }

        public HardwareState State
        {
            get { 
                return _state;
            }
            set { 
                _state = value;
            }
        }

        // 天数变化,完成升级或是建造返回true
        public bool RefreshDay()
        {
            if (_days <= 0) {
                return false;
            }
            _days--;
            if (_days == 0) {
                if (_state == HardwareState.Build) {
                    _state = HardwareState.Normal;
                } else if (_state == HardwareState.Upgrade) {
                    _state = HardwareState.Normal;
                    _level += 1;
                }
            }
            return true;
        }

        // 能否升级指定设施
        public bool CanUpgrade()
        {
            if (!ConfManager.Instance.HardwareKinds.ContainsKey (_kind)) {
                return false;
            }
            if (!ConfManager.Instance.HardwareKinds [_kind].HardwareLevels.ContainsKey (_level + 1)) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps whatever the constructor set.
        /// </summary>
        public override void Init()
        {
        }

        public override void Init(Hashtable table)
        {
            if (table == null) {
                return;
            } 
            // Missing keys leave the current values unchanged.
            _days = !table.ContainsKey ("days") ? _days : Int32.Parse (table ["days"].ToString ());
            _kind = !table.ContainsKey ("kind") ? _kind : Int32.Parse (table ["kind"].ToString ());
            _ident = !table.ContainsKey ("ident") ? _ident : Int32.Parse (table ["ident"].ToString ());
            _level = !table.ContainsKey ("level") ? _level : Int32.Parse (table ["level"].ToString ());
            _state = !table.ContainsKey ("state") ? _state : (HardwareState)Int32.Parse (table ["state"].ToString ());
        }

        public override Hashtable Pack()
        {
            return new Hashtable () {
                {"days", _days},
                {"kind", _kind},
                {"ident", _ident},
                {"level", _level},
                {"state", (int)_state},
            };
        }
    }
}
