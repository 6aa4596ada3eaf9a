/*
 * Drives the course allocation panel, where the player spreads a fixed total of lessons (the
 * TotalCourse parameter) over the subjects while the panel shows the lessons left and the
 * resulting pressure. Show opens the panel and hands ListControl the DefaultCourse builder, which
 * starts each subject at its minimum, and OnReferClick rebuilds the rows from the school's stored
 * schedule instead. Each row's buttons call OnIncreaseClick or OnDecreaseClick, which move one
 * lesson between the leftover pool and that subject and shift the pressure by the subject's
 * StudentPress effect. OnConfirmClick accepts only when no lessons are left, then stores the
 * dictionary in CourseInfo and calls the close callback.
 */
using HeadMaster.Conf;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class CourseControl : MonoBehaviour
{
    public Text OverplusText;
    public Text PressureText;
    public Text PromptText;

    public ListControl ListControl;

    /// <summary>
    /// Lessons not yet assigned; SetItem and the increase and decrease handlers keep it equal to
    /// TotalCourse minus the sum of the row counts.
    /// </summary>
    private int _overplus;
    /// <summary>
    /// Running sum of each subject's count times its StudentPress effect; it is kept as a float and
    /// shown truncated.
    /// </summary>
    private float _pressure;
    private UnityAction _close_event;
    private Dictionary<int, int> _course_dict;

    #region Unity Common Func

    // Unity Func
    private void Awake()
    {
        _overplus = 0;
        _pressure = 0;
        _close_event = null;
        _course_dict = new Dictionary<int, int>();
    }

    #endregion

    #region Public Func

    // 显示
    public void Show(UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        // The row builder given here is DefaultCourse, so every subject starts at its less_count
        // minimum.
        ListControl.LoadData(DefaultCourse);
    }

    // 隐藏
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    // 确认按钮
    public void OnConfirmClick()
    {
        // Confirmation is refused while any lesson is still unassigned.
        if (_overplus > 0)
        {
            ShowTip("还有剩余课程没有分配！");
            return;
        }

        Hide();
        // SetCourse copies the dictionary, so later edits in this panel do not change the stored
        // schedule.
        StageManager.Instance.SchoolInfo.CourseInfo.SetCourse(_course_dict);

        if (_close_event != null)
        {
            _close_event();
        }
    }

    // 参考按钮
    public void OnReferClick()
    {
        // Referencing needs a stored schedule with at least one subject.
        if (!StageManager.Instance.SchoolInfo.CourseInfo.HasExist())
        {
            ShowTip("没有可以参考的对象！");
            return;
        }

        ListControl.LoadData(ReferCourse);
    }

    #endregion

    #region Protected Func

    // 增加
    protected void OnIncreaseClick(int subject, Text text)
    {
        // With no lessons left in the pool, nothing can be added.
        if (_overplus == 0)
        {
            ShowTip("没有剩余课程了！");
            return;
        }

        // For example, a subject with a StudentPress effect of 0.5 lowers the remaining lessons by
        // 1 and raises the pressure by 0.5.
        float step = ConfManager.Instance.TeachSubjects[subject].GetEffect(EffectType.StudentPress);
        ChangeOverplus(-1);
        ChangePressure(step);
        _course_dict[subject]++;
        text.text = _course_dict[subject].ToString();
    }

    // 减少
    protected void OnDecreaseClick(int subject, Text text)
    {
        // Decreasing is refused once the count is at or below the subject's less_count minimum.
        if (ConfManager.Instance.TeachSubjects[subject].less_count >= _course_dict[subject])
        {
            ShowTip("不能低于默认最少课程数！");
            return;
        }

        var step = ConfManager.Instance.TeachSubjects[subject].GetEffect(EffectType.StudentPress);
        ChangeOverplus(1);
        ChangePressure(-step);
        _course_dict[subject]--;
        text.text = _course_dict[subject].ToString();
    }

    // 修改剩余课程ui
    protected void ChangeOverplus(int count)
    {
        _overplus += count;
        OverplusText.text = _overplus.ToString();
    }

    // 修改压力ui
    protected void ChangePressure(float value)
    {
        _pressure += value;
        // The pressure is shown truncated toward zero, so 2.7 displays as 2.
        PressureText.text = ((int)_pressure).ToString();
    }

    // 重置课程数据
    protected void ResetData()
    {
        // The pool starts at the full TotalCourse, and SetItem then takes each row's starting
        // count out of it.
        _overplus = ConfManager.Instance.SchoolParams["TotalCourse"];
        _pressure = 0;
        _course_dict.Clear();
    }

    // 显示所有课程
    protected void ShowData(bool flag, ref int index, ref float height)
    {
        // Resetting first keeps repeated loads, such as switching between default and referenced
        // counts, from adding up.
        ResetData();

        foreach (var subject in ConfManager.Instance.TeachSubjects.Values)
        {
            SetItem(index, subject, flag, ref height);
            index++;
        }

        OverplusText.text = _overplus.ToString();
        PressureText.text = ((int)_pressure).ToString();
    }

    // 设置一个课程
    protected void SetItem(int index, TeachSubject conf, bool flag, ref float height)
    {
        var item = ListControl.GetChild(index, "Prefab/CourseItem");
        var name_text = item.GetChild(0).GetComponent<Text>();
        var count_text = item.GetChild(1).GetComponent<Text>();
        var up_button = item.GetChild(2).GetComponent<Button>();
        var down_button = item.GetChild(3).GetComponent<Button>();

        name_text.text = conf.name;
        var count = 0;
        if (flag)
        {
            // With flag set, counts come from the stored schedule, and GetCourse gives 0 for
            // subjects it lacks; otherwise each subject starts at its less_count.
            count = StageManager.Instance.SchoolInfo.CourseInfo.GetCourse(conf.id);
        }
        else
        {
            count = conf.less_count;
        }
        // For example, TotalCourse 40 with starting counts 5, 5 and 10 leaves 20 in the pool.
        _overplus -= count;
        _course_dict[conf.id] = count;
        _pressure += count * conf.GetEffect(EffectType.StudentPress);
        count_text.text = count.ToString();

        // Rows are fetched by index and can be reused across loads, so old listeners are removed
        // to keep one click from firing several handlers.
        up_button.onClick.RemoveAllListeners();
        down_button.onClick.RemoveAllListeners();
        // Each lambda captures this row's subject and count text, so a button updates only its own
        // row.
        up_button.onClick.AddListener(() => {
            OnIncreaseClick(conf.id, count_text);
        });
        down_button.onClick.AddListener(() => {
            OnDecreaseClick(conf.id, count_text);
        });

        item.gameObject.SetActive(true);
        // Adds each row's height to the total passed back through the ref parameter.
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    // 显示提示消息
    protected void ShowTip(string text)
    {
        PromptText.text = text;
        PromptText.gameObject.SetActive(true);
    }

    // 课程事件
    private void DefaultCourse(ref int index, ref float height)
    {
        ShowData(false, ref index, ref height);
    }

    private void ReferCourse(ref int index, ref float height)
    {
        ShowData(true, ref index, ref height);
    }

    #endregion
}
