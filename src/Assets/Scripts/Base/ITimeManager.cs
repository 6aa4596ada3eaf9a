/*
 * Declares a calendar date read as year, month and day, plus parameterless events that fire when
 * the day, month or year changes.
 */
namespace HeadMaster.Base
{
    public delegate void TimeEvent();

    /// <summary>
    /// 时间管理接口
    /// </summary>
    public interface ITimeManager
    {
        int CurrentYear { get; }
        int CurrentMonth { get; }
        int CurrentDay { get; }

        event TimeEvent OnDayChange;     // 日变化
        event TimeEvent OnMonthChange;   // 月变化
        event TimeEvent OnYearChange;    // 年变化
    }
}
