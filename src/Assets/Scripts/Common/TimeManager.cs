/*
 * Keeps an in-game calendar that moves forward one day each time frame time adds up to the
 * configured day length, but only while the stage state is Work. The constructor starts the date
 * at 0/0/0, so Init must set a real date before Work is called every frame, since Work reads
 * Time.deltaTime. IncreaseDay works out each month's length from two month sets and the Gregorian
 * leap-year rule. It rolls the date over and raises the year, month and day events in that order.
 * Subscribers read the new date from the properties inside their handlers.
 */
using System.Collections.Generic;
using UnityEngine;

using HeadMaster.Base;

public class TimeManager : ITimeManager
{
    public event TimeEvent OnDayChange;
    public event TimeEvent OnMonthChange;
    public event TimeEvent OnYearChange;

    public int CurrentYear { get { return _current_year; } }
    public int CurrentMonth { get { return _current_month; } }
    public int CurrentDay { get { return _current_day; } }

    private int _current_year;
    private int _current_month;
    private int _current_day;    
    /// <summary>
    /// Seconds gathered toward the next day. It is reset to 0 when a day passes and whenever the
    /// stage is not in Work.
    /// </summary>
    private float _day_stamp;
    private float _day_length;
    /// <summary>
    /// Month numbers with 31 days; _sma_months holds the 30-day months. February is in neither set,
    /// so it falls through to the leap-year branch.
    /// </summary>
    private HashSet<int> _big_months;
    private HashSet<int> _sma_months;

    private StageManager _stage_manager;

    /// <summary>
    /// day_length is in seconds, the same unit as Time.deltaTime.
    /// </summary>
    public TimeManager(StageManager manager, float day_length)
    {
        _day_stamp = 0;
        _current_year = 0;
        _current_month = 0;
        _current_day = 0;
        _stage_manager = manager;
        _day_length = day_length;
        _big_months = new HashSet<int>();
        _sma_months = new HashSet<int>();
        // 大月
        _big_months.Add(1);
        _big_months.Add(3);
        _big_months.Add(5);
        _big_months.Add(7);
        _big_months.Add(8);
        _big_months.Add(10);
        _big_months.Add(12);
        // 小月
        _sma_months.Add(4);
        _sma_months.Add(6);
        _sma_months.Add(9);
        _sma_months.Add(11);
    }

    /// <summary>
    /// Sets the date and clears partial-day progress without raising any event.
    /// </summary>
    public void Init(int year, int month, int day)
    {
        _day_stamp = 0;
        _current_year = year;
        _current_month = month;
        _current_day = day;
    }

    public void Work()
    {
        // Any state other than Work throws away partial progress, so after a pause the current day
        // restarts from zero.
        if (_stage_manager.State != StageState.Work)
        {
            _day_stamp = 0;
            return;
        }
        _day_stamp += Time.deltaTime;
        // Example: with day_length 2 and 0.5 s frames, the fourth frame reaches 2.0 and moves one
        // day ahead. Time beyond day_length is dropped rather than carried over, so at most one
        // day passes per frame.
        if (_day_stamp >= _day_length) {
            _day_stamp = 0;
            IncreaseDay();
        }                
    }

    private void DoDayChange()
    {
        if (OnDayChange != null) { OnDayChange(); }
    }

    private void DoMonthChange() { 
        if (OnMonthChange != null) { OnMonthChange(); } 
    }

    private void DoYearChange() { 
        if (OnYearChange != null) { OnYearChange(); } 
    }

    /// <summary>
    /// 增加天数
    /// </summary>
    private void IncreaseDay()
    {
        // 大月
        if (_big_months.Contains(_current_month)) {
            // 月底了
            if (_current_day+1 > 31) {
                // 年底了
                if (_current_month+1 > 12) {
                    // 31 December rolls to 1 January of the next year. Year, month and day events
                    // fire in that order, so year handlers run before month and day handlers.
                    _current_year++;
                    _current_month = 1;
                    _current_day = 1;
                    DoYearChange();
                    DoMonthChange();
                    DoDayChange();
                } else {
                    _current_month++;
                    _current_day = 1;
                    DoMonthChange();
                    DoDayChange();
                }
            } else {
                _current_day++;
                DoDayChange();
            }
        } else if (_sma_months.Contains(_current_month)) {
            // 小月            
            // 月底了
            if (_current_day+1 > 30) {
                // December is a 31-day month, so a 30-day month never reaches year end here.
                _current_month++;
                _current_day = 1;
                DoMonthChange();
                DoDayChange();
            } else {
                _current_day++;
                DoDayChange();
            }
        } else {
            // 二月
            if ((_current_year % 400 == 0) || (_current_year % 100 != 0 && _current_year % 4 == 0)) {
                // 月底了
                if (_current_day+1 > 29) {
                    _current_month++;
                    _current_day = 1;
                    DoMonthChange();
                    DoDayChange();
                } else {
                    _current_day++;
                    DoDayChange();
                }
            } else {
                // 月底了
                if (_current_day+1 > 28) {
                    _current_month++;
                    _current_day = 1;
                    DoMonthChange();
                    DoDayChange();
                } else {
                    _current_day++;
                    DoDayChange();
                }
            }
        }
    }
}
