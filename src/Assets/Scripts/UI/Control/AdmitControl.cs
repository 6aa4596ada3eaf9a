/*
 * Shows the admission results for grade 3. It sets a message with the number of exam takers and
 * fills two lists. The left list has one row per configured university, with the count from
 * HTestData.UnivDict. The right list has one row per configured admission level, with the count
 * from HTestData.AdmitDict. Show stores the close callback and calls ShowAdmitData, which starts a
 * LoadData on each list.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class AdmitControl : MonoBehaviour
{

    public Text MsgText;
    public ListControl LeftList;
    public ListControl RightList;
    private UnityEngine.Events.UnityAction _close_event;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        ShowAdmitData();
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

    private void ShowLeftData(int grade, ref int index, ref float height)
    {
        GradeInfo data = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        foreach (StudentUniv conf in ConfManager.Instance.StudentUnivs.Values)
        {
            ShowLeftItem(index, conf, data, ref height);
            ++index;
        }
    }

    private void ShowRightData(int grade, ref int index, ref float height)
    {
        GradeInfo data = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        foreach (StudentAdmit conf in ConfManager.Instance.StudentAdmits)
        {
            ShowRightItem(index, conf, data, ref height);
            ++index;
        }
    }

    private void ShowLeftItem(int index, StudentUniv conf, GradeInfo info, ref float height)
    {
        Transform child = LeftList.GetChild(index, "Prefab/AdmitItem1");
        child.GetChild(0).GetComponent<Text>().text = conf.name;
        // The indexer throws KeyNotFoundException if UnivDict has no entry for this config id, so
        // every configured university needs an entry.
        child.GetChild(1).GetComponent<Text>().text = info.HTestData.UnivDict[conf.id].ToString();
        child.gameObject.SetActive(true);
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void ShowRightItem(int index, StudentAdmit conf, GradeInfo info, ref float height)
    {
        Transform child = RightList.GetChild(index, "Prefab/AdmitItem2");
        child.GetChild(0).GetComponent<Text>().text = conf.name;
        // The same lookup keyed by conf.level; AdmitDict must hold every configured level.
        child.GetChild(1).GetComponent<Text>().text = info.HTestData.AdmitDict[conf.level].ToString();
        child.gameObject.SetActive(true);
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void ShowAdmitData()
    {
        // One fixed grade drives the message and both lists.
        int grade = 3;
        GradeInfo data = StageManager.Instance.SchoolInfo.StudentInfo.GetGradeInfo(grade, true);
        MsgText.text = "参加高考人数为:" + data.TotalCount;
        // The delegates capture grade, because the LoadData callback passes only index and height.
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(grade, ref index, ref height); });
        RightList.LoadData(delegate (ref int index, ref float height) { ShowRightData(grade, ref index, ref height); });
    }
}
