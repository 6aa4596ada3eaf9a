using HeadMaster.Base;

namespace HeadMaster.Data
{
    /// <summary>
    /// 通用信息父类
    /// </summary>
    public abstract class CommonInfo : BasicInfo
    {
        // 学校信息
        protected SchoolInfo _school_info;

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="school">学校信息</param>
        public CommonInfo(SchoolInfo school)
        {
            // TimeManager must already exist when any subclass is built. The handlers bind to the
            // subclass overrides, so subclasses only override DayHandle and MonthHandle.
            _school_info = school;
            _school_info.TimeManager.OnDayChange += DayHandle;
            _school_info.TimeManager.OnMonthChange += MonthHandle;
        }

        /// <summary>
        /// 修改数值触发事件
        /// </summary>
        /// <param name="change_event">事件</param>
        /// <param name="value">改变值</param>
        protected void DoChangeEvent(ChangeEvent change_event, int value)
        {
            // An event with no subscribers is null, hence the check. The three helpers below
            // follow the same rule.
            if (change_event != null)
            {
                change_event(value);
            }
        }

        /// <summary>
        /// 大数修改数值触发事件
        /// </summary>
        /// <param name="change_event">事件</param>
        /// <param name="value">改变值</param>
        protected void DoChangeEvent(ChangeLEvent change_event, long value)
        {
            if (change_event != null)
            {
                change_event(value);
            }
        }

        /// <summary>
        /// 展示文本触发事件
        /// </summary>
        /// <param name="prompt_event">事件</param>
        /// <param name="info">txt</param>
        protected void DoPromptEvent(PromptEvent prompt_event, string info)
        {
            if (prompt_event != null)
            {
                prompt_event(info);
            }
        }

        /// <summary>
        /// 刷新触发事件
        /// </summary>
        protected void DoRefreshEvent(RefreshEvent refresh_event)
        {
            if (refresh_event != null)
            {
                refresh_event();
            }
        }

        /// <summary>
        /// 日变更处理
        /// </summary>
        virtual protected void DayHandle()
        {

        }

        /// <summary>
        /// 月变更处理
        /// </summary>
        virtual protected void MonthHandle()
        {
            
        }
    }
}
