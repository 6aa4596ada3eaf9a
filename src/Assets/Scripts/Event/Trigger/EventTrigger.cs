/*
 * Base for triggers with a working flag. Start sets the flag and calls OnStart only when it is
 * off. Work calls OnWork only while the flag is on and OnCheck returns true. Stop calls OnStop
 * while the flag is still on, then clears it.
 */
using HeadMaster.Data;

namespace HeadMaster.Event
{
    public abstract class EventTrigger
    {
        private bool            _is_work;
        protected SchoolInfo    _school_info;
        protected IEventManager _event_manager;

        public EventTrigger(SchoolInfo school, IEventManager manager)
        {
            _is_work       = false;
            _school_info   = school;
            _event_manager = manager;
        }

        public bool IsWork
        {
            get { return _is_work; }
            // Setting IsWork changes the flag directly, without running OnStart or OnStop.
            set { _is_work = value; }
        }

        public void Start()
        {
            if (_is_work == true)
                return;

            _is_work = true;
            OnStart();
        }

        public void Work()
        {
            if (_is_work == false)
                return;

            if (OnCheck() == true)
                OnWork();
        }

        public void Stop()
        {
            if (_is_work == false)
                return;
            // OnStop runs before the flag is cleared, so it still sees the trigger as working.
            OnStop();
            _is_work = false;
        }

        // 事件开始逻辑
        protected abstract void OnStart();

        // 事件工作逻辑
        protected abstract void OnWork();

        // 事件停止逻辑
        protected abstract void OnStop();

        // 事件检测逻辑
        protected abstract bool OnCheck();
    }
}
