/*
 * Shows score statistics in two side-by-side lists: either grade 3's final-exam results, or the
 * ordinary score data of one grade chosen from a row of grade buttons. Show picks the mode and
 * toggles MsgPanel and UpPanel. In grade mode, SetUpItem wires one button per grade that has data,
 * and the first such button is clicked; its handler highlights it and reloads both lists. LeftList
 * lists ranked scores and RightList lists counts per configured score band. Each list fills its
 * rows through a callback that advances a shared row index and adds up row heights. The close
 * callback passed to Show runs after the panel hides.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Data;
using HeadMaster.Conf;

/// <summary>
/// 成绩控制界面
/// </summary>
public class ScoreControl : MonoBehaviour {
    /// <summary>
    /// 选择之后的颜色
    /// </summary>
    public Color ChoseColor;
    /// <summary>
    /// 标题显示组件
    /// </summary>
    public Text TitleText;
    /// <summary>
    /// 高考专用显示
    /// </summary>
    public GameObject MsgPanel;
    /// <summary>
    /// 目前年级专用显示
    /// </summary>
    public GameObject UpPanel;
    /// <summary>
    /// LeftList holds one numbered row per ranked score; RightList holds one row per configured
    /// score band with its count.
    /// </summary>
    public ListControl LeftList;
    public ListControl RightList;

    /// <summary>
    /// Callback from the latest Show call; OnCloseClick invokes it after hiding, and null means
    /// nothing is called.
    /// </summary>
    private UnityAction _close_event;

    private void Awake() {
        _close_event = null;
    }

    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="is_htest">是否显示高考成绩</param>
    /// <param name="close_event">关闭本界面的回调</param>
    public void Show(bool is_htest, UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;
        // Exam mode always shows grade 3 exam data and hides the grade buttons; the other mode
        // shows the grade buttons and lets a click choose the grade.
        if (is_htest) {
            MsgPanel.SetActive(true);
            UpPanel.SetActive(false);
            ShowHTestData();
        } else {
            MsgPanel.SetActive(false);
            UpPanel.SetActive(true);
            ShowUpData();
        }
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭按钮的回调
    /// </summary>
    public void OnCloseClick() {
        Hide();
        if (_close_event != null) {
            _close_event();
        }
    }

    /// <summary>
    /// 按照目前年级查看
    /// </summary>
    private void ShowUpData() {
        Transform child = null;
        Transform first = null;
        // The grade buttons are the children of UpPanel's first child; SetUpItem maps children 0,
        // 1 and 2 to grades 3, 2 and 1 and hides any further children.
        Transform prefab = UpPanel.transform.GetChild(0);
        for (int i = 0; i < prefab.childCount; i += 1) {
            child = prefab.GetChild(i);
            // first keeps the first button whose grade exists, so if grade 3 has no data but grade
            // 2 does, child 1 becomes first.
            if (SetUpItem(i, child) && first ==null) {
                first = child;
            }
        }
        // Invoking the click runs OnButtonClick for that grade, which highlights it and fills both
        // lists, so the view opens already populated.
        first.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// 显示左边列表的所有数据
    /// </summary>
    private void ShowLeftData(int grade, bool is_htest, ref int index, ref float height) {
        // is_htest chooses between the exam record and the ordinary score record of the same
        // grade; each score in ScoreRank gets one row, and index advances once per row.
        GradeInfo ginfo = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, is_htest);
        if (is_htest) {
            foreach (int score in ginfo.HTestData.ScoreRank) {
                ShowLeftItem(index, score, is_htest, ref height);
                index += 1;
            }
        } else {
            foreach (int score in ginfo.ScoreData.ScoreRank) {
                ShowLeftItem(index, score, is_htest, ref height);
                index += 1;
            }
        }
    }

    /// <summary>
    /// 显示右侧列表的所有数据
    /// </summary>
    private void ShowRightData(int grade, bool is_htest, ref int index, ref float height) {
        // One right row per entry of ConfManager's StudentScores, in that order; the grade info is
        // looked up once and handed to every row.
        GradeInfo ginfo = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, is_htest);
        foreach (StudentScore sScore in ConfManager.Instance.StudentScores) {
            ShowRightItem(index, sScore, ginfo, is_htest, ref height);
            index += 1;
        }
    }

    /// <summary>
    /// 初始化高中年级的按钮
    /// </summary>
    private bool SetUpItem(int index, Transform form) {
        Button button = form.GetComponent<Button>();
        Text text = form.GetChild(0).GetComponent<Text>();
        // Removing old listeners first keeps repeated Show calls from stacking handlers on the
        // same button.
        button.onClick.RemoveAllListeners();
        switch (index) {
            case 0:
                GradeInfo info3 = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(3, false);
                // A grade without data hides its button and returns false, so ShowUpData never
                // picks it as the first button.
                if (info3 == null) {
                    form.gameObject.SetActive(false);
                    return false;
                }
                text.text = "高三";
                // The lambda captures form so OnButtonClick can tell which button to highlight.
                button.onClick.AddListener(() => {
                    OnButtonClick(3, false, form);
                } );
                break;
            case 1:
                GradeInfo info2 = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(2, false);
                if (info2 == null) {
                    form.gameObject.SetActive(false);
                    return false;
                }
                text.text = "高二";
                button.onClick.AddListener(() => {
                    OnButtonClick(2, false, form);
                } );
                break;
            case 2:
                GradeInfo info1 = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(1, false);
                if (info1 == null) {
                    form.gameObject.SetActive(false);
                    return false;
                }
                text.text = "高一";
                button.onClick.AddListener(() => {
                    OnButtonClick(1, false, form);
                } );
                break;
            // Children past the third have no grade and stay hidden.
            default:
                form.gameObject.SetActive(false);
                return false;
        }
        form.gameObject.SetActive(true);
        return true;
    }

    /// <summary>
    /// 左边列表项
    /// </summary>
    private void ShowLeftItem(int index, int score, bool is_htest, ref float height) {
        // ListControl.GetChild supplies the row for this index from the given prefab path; column
        // 0 shows the rank as index + 1, so index 0 reads 1.
        Transform Item = LeftList.GetChild(index, "Prefab/ScoreItem1");
        Item.GetChild(0).GetComponent<Text>().text = (index + 1).ToString();
        Item.GetChild(1).GetComponent<Text>().text = score.ToString();
        Item.gameObject.SetActive(true);
        // Each row adds its rect height to height, which the caller gets back through the ref
        // parameter.
        height += Item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 右边列表项
    /// </summary>
    private void ShowRightItem(int index, StudentScore conf, GradeInfo info, bool is_htest, ref float height) {
        Transform Item = RightList.GetChild(index, "Prefab/ScoreItem2");
        // Column 0 shows the band as down-up, so down 60 and up 80 reads 60-80; column 1 is the
        // count stored under the band's id in the chosen record.
        Item.GetChild(0).GetComponent<Text>().text = conf.down + "-" + conf.up;
        if (is_htest) {
            Item.GetChild(1).GetComponent<Text>().text = info.HTestData.ScoreDict[conf.id].ToString();
        } else {
            Item.GetChild(1).GetComponent<Text>().text = info.ScoreData.ScoreDict[conf.id].ToString();
        }
        Item.gameObject.SetActive(true);
        height += Item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 高中按钮点击的回调
    /// </summary>
    private void OnButtonClick(int grade, bool is_htest, Transform form) {
        // Inactive buttons are skipped; among the rest, only form gets ChoseColor and the others
        // are reset to white.
        for (int i = 0; i < UpPanel.transform.GetChild(0).transform.childCount; i += 1) {
            Transform child = UpPanel.transform.GetChild(0).transform.GetChild(i);
            if (!child.gameObject.activeSelf) {
                continue;
            }
            if (child == form) {
                child.GetComponent<Image>().color = ChoseColor;
            } else {
                child.GetComponent<Image>().color = Color.white;
            }
        }
        // Both lists are rebuilt on every click; the lambdas capture grade and is_htest for the
        // list's loader.
        LeftList.LoadData((ref int index, ref float height) => {
            ShowLeftData(grade, is_htest, ref index, ref height);
        } );
        RightList.LoadData((ref int index, ref float height) => {
            ShowRightData(grade, is_htest, ref index, ref height);
        } );
        // The title is the name of that grade's ordinary score record.
        TitleText.text = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, false).ScoreData.GetName();
    }

    /// <summary>
    /// 显示高考分数的统计
    /// </summary>
    private void ShowHTestData() {
        // Exam statistics are fixed to grade 3; MsgPanel's first child shows the participant count
        // taken from that grade's TotalCount.
        int grade = 3;
        GradeInfo ginfo = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        MsgPanel.transform.GetChild(0).GetComponent<Text>().text = "参加高考人数为:" + ginfo.TotalCount;
        TitleText.text = ginfo.HTestData.GetName();
        LeftList.LoadData((ref int index, ref float height) => {
            ShowLeftData(grade, true, ref index, ref height);
        } );
        RightList.LoadData((ref int index, ref float height) => {
            ShowRightData(grade, true, ref index, ref height);
        } );
    }
}
