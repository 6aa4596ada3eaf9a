/*
 * Shows student head counts broken down by grade and by student level. Show fills the left list
 * with one button per grade that has data, ordered from grade 3 down to 0. It then clicks
 * TotalButton, so the right list opens on whole-school figures. Clicking a grade or TotalButton
 * highlights it among the left list's active children and rebuilds the right list: a total row,
 * then one row per configured student level. The close callback given to Show runs after the panel
 * hides.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HeadMaster.Data;
using HeadMaster.Conf;

/// <summary>
/// 学生详细界面
/// </summary>
public class SdetailControl : MonoBehaviour {
    /// <summary>
    /// 选择之后的颜色
    /// </summary>
    public Color ChoseColor;
    public Button TotalButton;
    public ListControl LeftList;
    public ListControl RightList;

    /// <summary>
    /// Callback from the latest Show; OnCloseClick calls it after hiding when it is not null.
    /// </summary>
    private UnityAction _close_event;

    private void Awake() {
        _close_event = null;
        // TotalButton stands for the whole school and passes grade -1, which ShowRightItem treats
        // as all grades together.
        TotalButton.onClick.AddListener(() => {
            OnGradeClick(-1, TotalButton.transform);
        } );
    }
    
    /// <summary>
    /// 显示界面
    /// </summary>
    /// <param name="close_event">关闭本界面的回调</param>
    public void Show(UnityAction close_event) {
        gameObject.SetActive(true);
        _close_event = close_event;
        LeftList.LoadData(ShowLeftData);
    }

    /// <summary>
    /// 隐藏界面
    /// </summary>
    public void Hide() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// 关闭按钮点击的回调
    /// </summary>
    public void OnCloseClick() {
        Hide();
        if (_close_event != null) {
            _close_event();
        }
    }

    /// <summary>
    /// 显示左边列表的所有数据
    /// </summary>
    private void ShowLeftData(ref int index, ref float height) {
        // Grades are listed from 3 down to 0, and a grade without info gets no row; index advances
        // only for rows actually shown.
        for (int grade = 3; grade >= 0; grade -= 1) {
            if (StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, false) != null) {
                ShowLeftItem(index, grade, ref height);
                index += 1;
            }
        }
        // Clicking TotalButton once the left rows exist selects the whole-school view and fills
        // the right list.
        TotalButton.onClick.Invoke();
    }

    /// <summary>
    /// 显示右边列表的所有内容
    /// </summary>
    private void ShowRightData(int grade, ref int index, ref float height) {
        // The first row, passed a null level, is the total; the rows after it follow ConfManager's
        // StudentLevels values in their enumeration order.
        ShowRightItem(index, grade, null, ref height);
        index += 1;
        foreach (StudentLevel conf in ConfManager.Instance.StudentLevels.Values) {
            ShowRightItem(index, grade, conf, ref height);
            index += 1;
        }
    }

    /// <summary>
    /// 左边列表项
    /// </summary>
    private void ShowLeftItem(int index, int grade, ref float height) {
        Transform Item = LeftList.GetChild(index, "Prefab/SdetailItem1");
        Button button = Item.GetComponent<Button>();
        // Grade 0 is labelled 新生, and grades 1 and 2 are labelled 高一 and 高二; any other value, 3
        // included, falls through to 高三.
        switch(grade) {
            case 0:
                Item.GetChild(0).GetComponent<Text>().text = "新生";
                break;
            case 1:
                Item.GetChild(0).GetComponent<Text>().text = "高一";
                break;
            case 2:
                Item.GetChild(0).GetComponent<Text>().text = "高二";
                break;
            default:
                Item.GetChild(0).GetComponent<Text>().text = "高三";
                break;
        }
        // Listeners are cleared before adding, so a reused row never fires a handler from an
        // earlier fill.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            OnGradeClick(grade, Item);
        } );
        Item.gameObject.SetActive(true);
        height += Item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 右边列表项
    /// </summary>
    private void ShowRightItem(int index, int grade, StudentLevel conf, ref float height) {
        Transform Item = RightList.GetChild(index, "Prefab/SdetailItem2");
        // A grade below zero means the whole school, with counts from TotalCount and LevelCount;
        // otherwise the counts come from GradeCount and GradeLevelCount for that grade.
        if (grade < 0) { // 总和
            if (conf == null) { // 第一个
                Item.GetChild(0).GetComponent<Text>().text = "总和";
                Item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.TotalCount.ToString();
            } else {
                Item.GetChild(0).GetComponent<Text>().text = conf.name;
                Item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.LevelCount(conf.level, true).ToString();
            }
        } else {
            if (conf == null) { // 第一个
                Item.GetChild(0).GetComponent<Text>().text = "总和";
                Item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.GradeCount(grade, true).ToString();
            } else {
                Item.GetChild(0).GetComponent<Text>().text = conf.name;
                Item.GetChild(1).GetComponent<Text>().text = StageManager.Instance.SchoolInfo.StudentInfo.GradeLevelCount(grade, conf.level, true).ToString();
            }
        }
        Item.gameObject.SetActive(true);
        height += Item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /// <summary>
    /// 左边按钮点击的回调
    /// </summary>
    private void OnGradeClick(int grade, Transform form) {
        // Only LeftList's active children are recoloured: the one matching form gets ChoseColor
        // and the rest are set to white.
        for (int i = 0; i < LeftList.transform.childCount; i += 1) {
            Transform child = LeftList.transform.GetChild(i);
            if (!child.gameObject.activeSelf) {
                continue;
            }
            if (child == form) {
                child.GetComponent<Image>().color = ChoseColor;
            } else {
                child.GetComponent<Image>().color = Color.white;
            }
        }
        // The right list is rebuilt for the clicked grade, which the lambda captures.
        RightList.LoadData((ref int index, ref float height) => {
            ShowRightData(grade, ref index, ref height);
        } );
    }
}
