/*
 * Drives the school status panel. Show copies a snapshot of prestige, fees and daily gains from
 * StageManager.Instance.SchoolInfo into text fields; these do not refresh while the panel stays
 * open. Each detail button opens DetailPanel, sets the three column headers and hands
 * ListControl.LoadData a fill callback. The callback walks a config table and fills one row per
 * entry, passing a running row index and total height by reference. The promotion button opens
 * PromptControl with spending and cost figures; confirming takes the money and records the spend.
 */
using UnityEngine;
using UnityEngine.UI;
using Conf = HeadMaster.Conf;

public class StatusControl : MonoBehaviour
{
    public Text PrestigeText;       // 声望值
    public Text CourseText;         // 课程
    public Text LivefeeText;        // 招生费
    public Text KeepfeeText;        // 维护费
    public Text WagefeeText;        // 工资
    public Text StudyGText;         // 智育课程收益
    public Text QualtGText;         // 美育课程收益
    public Text EmotnGText;         // 情绪课程收益
    public Text EmotnTText;         // 情绪总量
    public Text DetailTitle;        // 详情标题
    public Text Item1Title;         // 条目名称
    public Text Item2Title;         // 条目名称
    public Text Item3Title;         // 条目名称
    public Button CourseButton;
    public ListControl ListControl; // 右侧详情
    public PromptControl PromptControl; // 提醒框
    public GameObject DetailPanel;  // 详情面板
    
    /// <summary>
    /// Set by Show and invoked on each OnCloseClick; it stays null if Show was never called.
    /// </summary>
    private UnityEngine.Events.UnityAction _close_event;    // 当关闭时触发的事件

    void Awake()
    {
        _close_event = null;
    }

    /// <summary>
    /// 显示状态信息
    /// </summary>
    /// <param name="close_event"></param>
    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        // Any detail panel left open from an earlier visit is closed each time Show runs.
        DetailPanel.SetActive(false);
        // 赋值
        _close_event = close_event;
        // 设置数据
        PrestigeText.text = StageManager.Instance.SchoolInfo.Prestige.ToString();
        LivefeeText.text = StageManager.Instance.SchoolInfo.CurrLiveFee.ToString();
        KeepfeeText.text = StageManager.Instance.SchoolInfo.HardwareInfo.GetKeepFee().ToString();
        WagefeeText.text = StageManager.Instance.SchoolInfo.TeacherInfo.TotalWage().ToString();
        // F2 gives two decimals, for example 3.456 becomes "3.46".
        StudyGText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.StudentInfo.DayStudy);
        QualtGText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.StudentInfo.DayQualt);
        EmotnGText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.StudentInfo.DayEmotn);
        EmotnTText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.StudentInfo.TotalEmotn);

        // The course button and its first child are turned on only when a course setup exists.
        // OnCourseClick can only be reached once courses are set.
        if (StageManager.Instance.SchoolInfo.CourseInfo.HasExist())
        {
            CourseText.text = "已设置";
            CourseButton.enabled = true;
            CourseButton.transform.GetChild(0).gameObject.SetActive(true);
        } else
        {
            CourseText.text = "未设置";
            CourseButton.enabled = false;
            CourseButton.transform.GetChild(0).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 隐藏状态信息
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭状态
    /// </summary>
    public void OnCloseClick()
    {
        Hide();
        if (_close_event != null)
        {
            _close_event.Invoke();
        }
    }

    /// <summary>
    /// 详情关闭
    /// </summary>
    public void OnDetailCloseClick()
    {
        DetailPanel.SetActive(false);
    }

    /// <summary>
    /// 宣传按键
    /// </summary>
    public void OnPublicClick()
    {
        // 花费
        long next_cost = -1;
        // next_cost starts at -1, meaning no higher threshold has been found yet.
        PromptControl.SetTitle("宣传");
                
        long total_cost = StageManager.Instance.SchoolInfo.ActivityInfo.PublicCost;
        // Walks PrestigePublics in order and stops at the first entry whose cost is not above the
        // spending so far. Example: costs [500, 200, 100] and total 150 give next_cost 500, then
        // 200, then a break at 100, leaving 200. If the first entry is already at or below total,
        // or the list is empty, next_cost stays -1.
        foreach (Conf.PrestigePublic one in Conf.ConfManager.Instance.PrestigePublics)
        {
            if (one.cost <= total_cost) { break; }
            next_cost = one.cost;
        }
        // Turns the threshold into the amount still needed: 200 - 150 = 50 in the example above,
        // and 0 when no threshold was found.
        next_cost = next_cost > total_cost ? next_cost - total_cost : 0;
        // 要花的钱
        var school_conf = Conf.ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level];
        // The PublicAsk template receives total spent {0}, amount still needed {1}, level name {2}
        // and price {3}.
        PromptControl.SetContent(string.Format(Conf.ConfManager.Instance.PromptKeys["PublicAsk"],
            new System.Object[] { total_cost, next_cost, school_conf.name, school_conf.public_cost }));
        // Show takes the cancel handler first and the confirm handler second.
        PromptControl.Show(OnPublicCancel, OnPublicConfirm);
    }

    private void OnPublicCancel()
    {
        PromptControl.Hide();
    }

    private void OnPublicConfirm()
    {
        var school_conf = Conf.ConfManager.Instance.SchoolLevels[StageManager.Instance.SchoolInfo.Level];
        // 扣除价格
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(school_conf.public_cost))
        {            
            PromptControl.SetPrompt(Conf.ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }

        PromptControl.Hide();

        // 增加声望
        StageManager.Instance.SchoolInfo.ActivityInfo.AddPublicCost(school_conf.public_cost);
    }

    /// <summary>
    /// 声望详情
    /// </summary>
    public void OnPrestigeClick()
    {
        // Each detail handler follows the same pattern: show the panel, set three column headers,
        // then load rows through a callback.
        DetailPanel.SetActive(true);

        DetailTitle.text = "声望详情";
        Item1Title.text = "项";
        Item2Title.text = "占比";
        Item3Title.text = "值";
        
        ListControl.LoadData(ShowPrestigeData);        
    }

    /// <summary>
    /// 维护详情
    /// </summary>
    public void OnKeepfeeClick()
    {
        DetailPanel.SetActive(true);

        DetailTitle.text = "维护详情";
        Item1Title.text = "类别";
        Item2Title.text = "数量";
        Item3Title.text = "费用";

        ListControl.LoadData(ShowKeepfeeData);
    }

    /// <summary>
    /// 工资详情
    /// </summary>
    public void OnWagefeeClick()
    {
        DetailPanel.SetActive(true);

        DetailTitle.text = "工资详情";
        Item1Title.text = "级别";
        Item2Title.text = "数量";
        Item3Title.text = "工资";

        ListControl.LoadData(ShowWagefeeData);
    }

    /// <summary>
    /// 课程详情
    /// </summary>
    public void OnCourseClick()
    {
        DetailPanel.SetActive(true);

        DetailTitle.text = "课程详情";
        Item1Title.text = "名字";
        Item2Title.text = "数量";
        Item3Title.text = "压力";

        ListControl.LoadData(ShowCourseData);
    }

    /// <summary>
    /// 显示声望数据
    /// </summary>
    /// <param name="index"></param>
    private void ShowPrestigeData(ref int index, ref float height)
    {
        int count;
        // Every prestige config entry gets a row, even a zero value. The other detail lists skip
        // empty entries.
        foreach (var one in Conf.ConfManager.Instance.PrestigeRadios)
        {
            count = StageManager.Instance.SchoolInfo.GetPrestige(one.kind);
            ShowPrestigeItem(index, one, count, ref height);
            index++;
        }
    }

    /// <summary>
    /// 显示维护数据
    /// </summary>
    /// <param name="index"></param>
    private void ShowKeepfeeData(ref int index, ref float height)
    {
        int count;
        // Goes through every level of every hardware kind, one row per kind-level pair that the
        // school owns.
        foreach (var one in Conf.ConfManager.Instance.HardwareKinds.Values)
        {
            foreach (var inone in one.HardwareLevels.Values)
            {
                count = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardwareCount(inone.kind, inone.level, false);
                // index only grows for rows that are shown, so shown rows fill consecutive slots
                // with no gaps.
                if (count <= 0) { continue; }
                ShowKeepfeeItem(index, one, inone, count, ref height);
                index++;
            }
        }
    }

    /// <summary>
    /// 显示工资数据
    /// </summary>
    /// <param name="index"></param>
    private void ShowWagefeeData(ref int index, ref float height)
    {
        int count;
        foreach (var one in Conf.ConfManager.Instance.TeacherLevels.Values)
        {
            // Lists only the teacher levels that have at least one teacher.
            count = StageManager.Instance.SchoolInfo.TeacherInfo.LevelCount(one.level);
            if (count <= 0) { continue; }
            ShowWagefeeItem(index, one, count, ref height);
            index++;
        }
    }

    /// <summary>
    /// 显示课程数据
    /// </summary>
    /// <param name="index"></param>
    private void ShowCourseData(ref int index, ref float height)
    {
        int count;
        foreach (var one in Conf.ConfManager.Instance.TeachSubjects.Values)
        {
            // Lists only the subjects that have a nonzero course count.
            count = StageManager.Instance.SchoolInfo.CourseInfo.GetCourse(one.id);
            if (count <= 0) { continue; }
            ShowCourseItem(index, one, count, ref height);
            index++;
        }
    }

    /// <summary>
    /// 显示声望项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="conf"></param>
    /// <param name="count"></param>
    private void ShowPrestigeItem(int index, Conf.PrestigeRadio conf, int count, ref float height)
    {
        // Fetches the row at this index, built from the StatusItem prefab. Children 0, 1 and 2 are
        // the three columns under Item1Title, Item2Title and Item3Title.
        var item = ListControl.GetChild(index, "Prefab/StatusItem");

        item.GetChild(0).GetComponent<Text>().text = conf.name;
        item.GetChild(1).GetComponent<Text>().text = conf.radio.ToString();
        item.GetChild(2).GetComponent<Text>().text = count.ToString();

        item.gameObject.SetActive(true);
        // Adds the row height so the list's total height covers every row filled.
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 显示维护项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="conf"></param>
    /// <param name="count"></param>
    private void ShowKeepfeeItem(int index, Conf.HardwareKind kind, Conf.HardwareLevel conf, int count, ref float height)
    {
        var item = ListControl.GetChild(index, "Prefab/StatusItem");

        item.GetChild(0).GetComponent<Text>().text = kind.name + conf.name;
        item.GetChild(1).GetComponent<Text>().text = count.ToString();
        // Cost is count times the per-unit keep_cost, for example 3 × 20 = 60.
        item.GetChild(2).GetComponent<Text>().text = (count * conf.keep_cost).ToString();

        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 显示工资项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="conf"></param>
    /// <returns></returns>
    private void ShowWagefeeItem(int index, Conf.TeacherLevel conf, int count, ref float height)
    {
        var item = ListControl.GetChild(index, "Prefab/StatusItem");

        item.GetChild(0).GetComponent<Text>().text = conf.name;
        item.GetChild(1).GetComponent<Text>().text = count.ToString();
        // Wage is count times the per-teacher wage of this level.
        item.GetChild(2).GetComponent<Text>().text = (count * conf.wage).ToString();

        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 显示课程项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="conf"></param>
    /// <param name="count"></param>
    /// <returns></returns>
    private void ShowCourseItem(int index, Conf.TeachSubject conf, int count, ref float height)
    {
        var item = ListControl.GetChild(index, "Prefab/StatusItem");

        item.GetChild(0).GetComponent<Text>().text = conf.name;
        item.GetChild(1).GetComponent<Text>().text = count.ToString();
        // Pressure is course count times the subject's StudentPress effect.
        item.GetChild(2).GetComponent<Text>().text = (count * conf.GetEffect(Conf.EffectType.StudentPress)).ToString();

        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }
}
