/*
 * Shows a panel that lists the school's achievement totals, one row per category. Show activates
 * the object, stores an optional close callback, and asks ListControl.LoadData to call OnListLoad,
 * which forwards its running row index and content height to ShowData. ShowData reads the student
 * info held by StageManager: the top-scorer total, a total for each configured university, five
 * medal counts and five contest first-prize counts. It adds a row only for a nonzero count. When
 * no row is added, the list is hidden and PromptText is shown instead. OnCloseClick hides the
 * panel before it invokes the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class AchieveControl : MonoBehaviour
{

    public Text PromptText;
    public ListControl ListControl;
    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ListControl.LoadData(OnListLoad);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnCloseClick()
    {
        Hide();
        if (_close_event != null)
        {
            _close_event();
        }
    }

    /// <summary>
    /// index is the next row slot and height is the running content height. Both start from the
    /// values ListControl passes in and are advanced in place. Comparing start_index with the final
    /// index tells whether any row was added.
    /// </summary>
    private void ShowData(ref int index, ref float height)
    {
        int start_index = index;
        int counts;
        SchoolInfo info = StageManager.Instance.SchoolInfo;
        counts = info.StudentInfo.GetTotalFirst();
        // Zero counts are skipped, so the rank numbers stay consecutive. For example, if only the
        // top-scorer total and one university are nonzero, index goes from 0 to 2 and those rows
        // show ranks 1 and 2.
        if (counts > 0)
        {
            ShowItem(index, "高考状元", counts, ref height);
            ++index;
        }
        // University rows follow the enumeration order of ConfManager.StudentUnivs. Each one
        // queries the total by the config id.
        foreach (StudentUniv conf in ConfManager.Instance.StudentUnivs.Values)
        {
            counts = info.StudentInfo.GetTotalUniv(conf.id);
            if (counts > 0)
            {
                ShowItem(index, conf.name, counts, ref height);
                ++index;
            }
        }
        counts = info.StudentInfo.MedalData.GetCount(MedalType.Mathematics);
        if (counts > 0)
        {
            ShowItem(index, "菲尔兹数学奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.MedalData.GetCount(MedalType.Physics);
        if (counts > 0)
        {
            ShowItem(index, "诺贝尔物理学奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.MedalData.GetCount(MedalType.Biology);
        if (counts > 0)
        {
            ShowItem(index, "诺贝尔生物学奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.MedalData.GetCount(MedalType.Chemistry);
        if (counts > 0)
        {
            ShowItem(index, "诺贝尔化学奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.MedalData.GetCount(MedalType.Sports);
        if (counts > 0)
        {
            ShowItem(index, "奥运会冠军", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.GetTotalCtest(StudentSkill.Math);
        if (counts > 0)
        {
            ShowItem(index, "数学奥赛一等奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.GetTotalCtest(StudentSkill.Physics);
        if (counts > 0)
        {
            ShowItem(index, "物理奥赛一等奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.GetTotalCtest(StudentSkill.Biology);
        if (counts > 0)
        {
            ShowItem(index, "生物奥赛一等奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.GetTotalCtest(StudentSkill.Chemistry);
        if (counts > 0)
        {
            ShowItem(index, "化学奥赛一等奖", counts, ref height);
            ++index;
        }
        counts = info.StudentInfo.GetTotalCtest(StudentSkill.Informatics);
        if (counts > 0)
        {
            ShowItem(index, "信息奥赛一等奖", counts, ref height);
            ++index;
        }
        // start_index equal to index means no category had a count, so the empty-state prompt
        // replaces the list.
        if (start_index == index)
        {
            ListControl.gameObject.SetActive(false);
            PromptText.gameObject.SetActive(true);
        }
        else
        {
            ListControl.gameObject.SetActive(true);
            PromptText.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// GetChild returns the row for this slot, built from the prefab path. Child 0 shows the
    /// 1-based rank (index 0 shows "1"), child 1 shows the name and child 2 shows the count. The
    /// row's sizeDelta.y is added to height so the list can size its content.
    /// </summary>
    private void ShowItem(int index, string name, int count, ref float height)
    {
        Transform child = ListControl.GetChild(index, "Prefab/AchieveItem");
        child.GetChild(0).GetComponent<Text>().text = (index + 1).ToString();
        child.GetChild(1).GetComponent<Text>().text = name;
        child.GetChild(2).GetComponent<Text>().text = count.ToString();
        child.gameObject.SetActive(true);
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// Matches the callback signature that ListControl.LoadData expects.
    /// </summary>
    private void OnListLoad(ref int index, ref float height)
    {
        ShowData(ref index, ref height);
    }

}
