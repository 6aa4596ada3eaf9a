/*
 * Drives the teacher detail screen. The left list shows one row per subject, and a separate Total
 * button selects all subjects. Choosing either tints the chosen left row and reloads the right
 * list with a total row followed by one row per teacher level. For a specific subject, levels with
 * teachers get an upgrade button (paid in that subject's grow points) and a fire button (paid in
 * money). Both open PromptControl, and a confirm reloads the right list. Show opens on the
 * all-subjects view, because loading the left list ends by clicking Total.
 */
using UnityEngine;
using UnityEngine.UI;
using Conf = HeadMaster.Conf;

public class TdetailControl : MonoBehaviour
{
    /// <summary>
    /// Tint for the selected left row; the other active rows are reset to white.
    /// </summary>
    public Color ChoseColor;            // 选中颜色
    public Button TotalButton;        // 总和按键
    public ListControl LeftList;
    public ListControl RightList;   // 右侧详情
    public PromptControl PromptControl;

    private UnityEngine.Events.UnityAction _close_event; // 当关闭时触发的事件

    void Awake()
    {
        _close_event = null;
        // Subject -1 is the all-subjects view used by ShowRightItem.
        TotalButton.onClick.AddListener(() =>
        {
            OnSubjectClick(-1, TotalButton.transform);
        });
    }

    /// <summary>
    /// 显示教师详情
    /// </summary>
    /// <param name="close_event"></param>
    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        // 赋值
        _close_event = close_event;
        // 设置数据
        LeftList.LoadData(ShowLeftData);
    }

    /// <summary>
    /// 隐藏
    /// </summary>
    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭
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
    /// 显示学科左侧详情
    /// </summary>
    /// <param name="index"></param>
    private void ShowLeftData(ref int index, ref float height)
    {        
        // 一次显示
        foreach (var one in Conf.ConfManager.Instance.TeachSubjects.Values)
        {            
            ShowLeftItem(index, one, ref height);
            index++;
        }
        // 选中总和
        TotalButton.onClick.Invoke();
    }

    /// <summary>
    /// 显示右侧详情
    /// </summary>
    /// <param name="subject">科目</param>
    /// <param name="index">计数器</param>
    private void ShowRightData(int subject, ref int index, ref float height)
    {
        // The first right row (null conf) is the total row, followed by one row per teacher level,
        // so the right list has level count + 1 rows.
        ShowRightItem(index, subject, null, ref height);
        index++;
        foreach (var one in Conf.ConfManager.Instance.TeacherLevels.Values)
        {
            ShowRightItem(index, subject, one, ref height);
            index++;
        }
    }

    /// <summary>
    /// 显示左侧一项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="conf"></param>
    private void ShowLeftItem(int index, Conf.TeachSubject conf, ref float height)
    {
        var item = LeftList.GetChild(index, "Prefab/TdetailItem1");
        var btn = item.GetComponent<Button>();

        item.GetChild(0).GetComponent<Text>().text = conf.name;
        // Clears handlers left from an earlier fill of this row, so one click triggers only one
        // OnSubjectClick.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            // The lambda captures this row's conf and item, so each row selects its own subject
            // and highlights itself.
            OnSubjectClick(conf.id, item);
        });
        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 显示右侧一项
    /// </summary>
    /// <param name="index"></param>
    /// <param name="subject"></param>
    /// <param name="conf"></param>
    private void ShowRightItem(int index, int subject, Conf.TeacherLevel conf, ref float height)
    {
        var item = RightList.GetChild(index, "Prefab/TdetailItem2");
        
        // In the all-subjects view rows only show counts; both action buttons are disabled and
        // their first child hidden.
        if (subject < 0)
        {
            // 考虑计算全部
            if (conf == null)
            {
                item.GetChild(0).GetComponent<Text>().text = "总和";
                item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.TeacherInfo.TotalCount.ToString();
            } else
            {
                item.GetChild(0).GetComponent<Text>().text = conf.name;
                item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.TeacherInfo.LevelCount(conf.level).ToString();
            }            
            item.GetChild(2).GetComponent<Button>().enabled = false;
            item.GetChild(3).GetComponent<Button>().enabled = false;
            item.GetChild(2).GetChild(0).gameObject.SetActive(false);
            item.GetChild(3).GetChild(0).gameObject.SetActive(false);
        } else
        {
            if (conf == null)
            {
                item.GetChild(0).GetComponent<Text>().text = "总和";
                item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.TeacherInfo.SubjectCount(subject).ToString();
                item.GetChild(2).GetComponent<Button>().enabled = false;
                item.GetChild(3).GetComponent<Button>().enabled = false;
                item.GetChild(2).GetChild(0).gameObject.SetActive(false);
                item.GetChild(3).GetChild(0).gameObject.SetActive(false);
            } else
            {
                var count = StageManager.Instance.SchoolInfo.TeacherInfo.SubjectLevelCount(subject, conf.level);
                item.GetChild(0).GetComponent<Text>().text = conf.name;                
                item.GetChild(1).GetComponent<Text>().text = count.ToString();
                // Upgrade and fire are offered only when this subject has at least one teacher at
                // this level.
                if (count > 0)
                {
                    var upbtn = item.GetChild(2).GetComponent<Button>();
                    // A negative next_level disables upgrade. Otherwise next_level is the level
                    // the teacher moves to on confirm.
                    if (conf.next_level >= 0)
                    {
                        upbtn.enabled = true;
                        upbtn.transform.GetChild(0).gameObject.SetActive(true);
                        upbtn.onClick.RemoveAllListeners();
                        upbtn.onClick.AddListener(() =>
                        {
                            OnUpClick(subject, conf);
                        });
                    } else
                    {
                        upbtn.enabled = false;
                        upbtn.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    var firebtn = item.GetChild(3).GetComponent<Button>();
                    // Fire is enabled whenever a teacher exists here; the rule of keeping at least
                    // one teacher is checked in OnFireClick.
                    firebtn.enabled = true;
                    firebtn.transform.GetChild(0).gameObject.SetActive(true);
                    firebtn.onClick.RemoveAllListeners();
                    firebtn.onClick.AddListener(() =>
                    {
                        OnFireClick(subject, conf);
                    });
                } else
                {
                    item.GetChild(2).GetComponent<Button>().enabled = false;
                    item.GetChild(3).GetComponent<Button>().enabled = false;
                    item.GetChild(2).GetChild(0).gameObject.SetActive(false);
                    item.GetChild(3).GetChild(0).gameObject.SetActive(false);
                }
            }
        }

        item.gameObject.SetActive(true);
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 科目按键处理
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="selected"></param>
    private void OnSubjectClick(int subject, Transform selected)
    {
        // 显示右侧
        Transform item;
        // Tints only active left children, comparing each with the selected Transform by
        // reference.
        for (var i = 0; i<LeftList.transform.childCount; ++i)
        {
            item = LeftList.transform.GetChild(i);
            // 基础项
            if (!item.gameObject.activeSelf) continue;

            if (item == selected)
            {
                item.GetComponent<Image>().color = ChoseColor;
            }
            else
            {
                item.GetComponent<Image>().color = Color.white;
            }
        }        
        // The anonymous delegate adds the chosen subject to the two-ref fill callback that
        // LoadData expects.
        RightList.LoadData(delegate (ref int index, ref float height)
        {
            ShowRightData(subject, ref index, ref height);
        });
    }

    /// <summary>
    /// 升级教师按键
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="conf"></param>
    private void OnUpClick(int subject, Conf.TeacherLevel conf)
    {
        PromptControl.SetTitle("教师");
        // Only reachable for a real subject id, since upgrade buttons are wired only when subject
        // >= 0.
        var sbj_conf = Conf.ConfManager.Instance.TeachSubjects[subject];
        // TeacherUp receives level name {0}, subject name {1}, cost {2}, subject name {3}, current
        // grow points cut to int {4} and subject name {5}.
        PromptControl.SetContent(string.Format(Conf.ConfManager.Instance.PromptKeys["TeacherUp"],
            new System.Object[] { conf.name, sbj_conf.name, conf.cost, sbj_conf.name, (int)StageManager.Instance.SchoolInfo.TeacherInfo.GetTeachGrow(subject), sbj_conf.name }));
        PromptControl.Show(OnUpCancel, () =>
        {
            OnUpConfirm(subject, conf);
        });
    }

    /// <summary>
    /// 开除教师按键
    /// </summary>
    /// <param name="subject"></param>
    /// <param name="conf"></param>
    private void OnFireClick(int subject, Conf.TeacherLevel conf)
    {
        PromptControl.SetTitle("教师");
        var sbj_conf = Conf.ConfManager.Instance.TeachSubjects[subject];
        // Firing is offered only when the subject has more than one teacher, so one always
        // remains. With one teacher, TeacherLess is shown with only a cancel handler.
        if (StageManager.Instance.SchoolInfo.TeacherInfo.SubjectCount(subject) > 1)
        {
            PromptControl.SetContent(string.Format(Conf.ConfManager.Instance.PromptKeys["TeacherFire"], conf.name, sbj_conf.name, conf.fire_fee));
            PromptControl.Show(OnFireCancel, () =>
            {
                OnFireConfirm(subject, conf);
            });
        } else
        {
            PromptControl.SetContent(string.Format(Conf.ConfManager.Instance.PromptKeys["TeacherLess"], sbj_conf.name));
            PromptControl.Show(OnFireCancel);
        }        
    }

    private void OnUpCancel()
    {
        PromptControl.Hide();
    }

    private void OnUpConfirm(int subject, Conf.TeacherLevel conf)
    {
        // 先判断成长值是否足够
        var current = StageManager.Instance.SchoolInfo.TeacherInfo.GetTeachGrow(subject);
        // Grow points are checked again on confirm. Example: cost 50 with 30 points shows
        // TeachGrowLess, keeps the dialog open and changes nothing.
        if (conf.cost > current)
        {
            PromptControl.SetPrompt(string.Format(Conf.ConfManager.Instance.PromptKeys["TeachGrowLess"], Conf.ConfManager.Instance.TeachSubjects[subject].name));
            return;
        }
        PromptControl.Hide();

        // 扣除成长值
        StageManager.Instance.SchoolInfo.TeacherInfo.UpdTeachGrow(subject, 0 - conf.cost);
        // 升级教师
        StageManager.Instance.SchoolInfo.TeacherInfo.RemoveTeacher(conf.level, subject, 1);
        StageManager.Instance.SchoolInfo.TeacherInfo.AppendTeacher(conf.next_level, subject, 1);
        // Only the right list reloads, so counts and button states update while the left highlight
        // stays as it is.
        RightList.LoadData(delegate (ref int index, ref float height)
        { 
            ShowRightData(subject, ref index, ref height);
        });
    }

    private void OnFireCancel()
    {
        PromptControl.Hide();
    }

    private void OnFireConfirm(int subject, Conf.TeacherLevel conf)
    {
        // 扣费
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(conf.fire_fee))
        {
            PromptControl.SetPrompt(Conf.ConfManager.Instance.PromptKeys["MoneyLess"]);
            return;
        }
        PromptControl.Hide();

        // 开除
        StageManager.Instance.SchoolInfo.TeacherInfo.RemoveTeacher(conf.level, subject, 1);
        RightList.LoadData(delegate (ref int index, ref float height)
        {
            ShowRightData(subject, ref index, ref height);
        });
    }
}
