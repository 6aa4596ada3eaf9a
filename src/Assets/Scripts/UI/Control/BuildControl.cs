/*
 * Manages the school-buildings panel. The left list shows existing hardware with its state and an
 * upgrade button, and it sums the area in use into UsedAreaText. The right list shows each
 * configured hardware kind with a build button. One prompt panel, made of the title, level
 * dropdown, cost, area, message and confirm/cancel buttons, is reused for building, upgrading and
 * expanding the campus. Each Show*Data method rewires the dropdown and button listeners. The
 * confirm handlers read the choice back from the dropdown caption and the areas from the text
 * labels, charge money through DecreaseMoney, apply the change, then close the panel and refresh.
 * UsedAreaText and TotalAreaText therefore act as state, not only as display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;
using HeadMaster.Data;

public class BuildControl : MonoBehaviour
{
    public ListControl LeftList;
    public ListControl RightList;
    public Text TotalAreaText;
    public Text UsedAreaText;
    private UnityEngine.Events.UnityAction _close_event;

    /// <summary>
    /// Fields from here down belong to the shared prompt panel that ShowBuildData, ShowUpgradeData
    /// and ShowExpandData all fill.
    /// </summary>
    public GameObject PromptPanel;
    public Dropdown LevelDrop;
    public Text TitleText;
    public Text CostText;
    public Text AreaText;
    public Text PromptText;
    public Button ConfirmButton;
    public Button CancelButton;

    private void Awake()
    {
        _close_event = null;
    }

    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        gameObject.SetActive(true);
        _close_event = close_event;
        // OnBuildConfirm later parses this label as the total area.
        TotalAreaText.text = StageManager.Instance.SchoolInfo.Area.ToString();
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(ref index, ref height); });
        RightList.LoadData(delegate (ref int index, ref float height) { ShowRightData(ref index, ref height); });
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

    public void OnExpandClick()
    {
        ShowExpandData();
    }

    /// <summary>
    /// Walks the nested dictionaries (outer values are per-kind dictionaries of HardwareData). It
    /// adds every building's configured area, whatever its state. The sum goes to UsedAreaText,
    /// which OnBuildConfirm parses.
    /// </summary>
    private void ShowLeftData(ref int index, ref float height)
    {
        int area = 0;
        foreach (Dictionary<int, HardwareData> dict in StageManager.Instance.SchoolInfo.HardwareInfo.HardwareDict.Values)
        {
            foreach (HardwareData data in dict.Values)
            {
                ShowLeftItem(index, data, ref height, ref area);
                ++index;
            }
        }
        UsedAreaText.text = area.ToString();
    }

    private void ShowRightData(ref int index, ref float height)
    {
        foreach (HardwareKind conf in ConfManager.Instance.HardwareKinds.Values)
        {
            ShowRightItem(index, conf, ref height);
            ++index;
        }
    }

    private void ShowLeftItem(int index, HardwareData data, ref float height, ref int area)
    {
        Transform child = LeftList.GetChild(index,"Prefab/BuildItem1");
        HardwareKind conf = ConfManager.Instance.HardwareKinds[data.Kind];
        Text txt1 = child.GetChild(0).GetComponent<Text>();
        Text txt2 = child.GetChild(1).GetComponent<Text>();
        Text txt3 = child.GetChild(2).GetComponent<Text>();
        Button btn1 = child.GetChild(3).GetComponent<Button>();
        // The display name is the level's name followed by the kind's name. HardwareLevels must
        // contain data.Level.
        txt1.text = conf.HardwareLevels[data.Level].name+conf.name;
        switch (data.State)
        {
        case HardwareState.Normal:
            txt2.gameObject.SetActive(false);
            if (data.CanUpgrade())
            {
                txt3.gameObject.SetActive(false);
                btn1.gameObject.SetActive(true);
                // Rows are reused across reloads, so old listeners are removed first. Without
                // this, one click would also fire the handlers of earlier rows.
                btn1.onClick.RemoveAllListeners();
                // Passes kind and ident rather than the object, so OnUpgradeClick fetches the
                // current record.
                btn1.onClick.AddListener(delegate () { OnUpgradeClick(data.Kind, data.Ident); });
            }
            else
            {
                txt3.gameObject.SetActive(true);
                txt3.text = "不能升级";
                btn1.gameObject.SetActive(false);
            }
            break;
        case HardwareState.Build:
            txt2.gameObject.SetActive(true);
            txt2.text = string.Format("剩余{0}天", data.Days);
            txt3.gameObject.SetActive(true);
            txt3.text = "建造中";
            btn1.gameObject.SetActive(false);
            break;
        case HardwareState.Upgrade:
            txt2.gameObject.SetActive(true);
            txt2.text = string.Format("剩余{0}天", data.Days);
            txt3.gameObject.SetActive(true);
            txt3.text = "升级中";
            btn1.gameObject.SetActive(false);
            break;
        }
        // Counted in every state, so buildings under construction or upgrade also take up space.
        area += conf.area;
        child.gameObject.SetActive(true);
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void ShowRightItem(int index, HardwareKind conf, ref float height)
    {
        Transform child = RightList.GetChild(index, "Prefab/BuildItem2");
        Text txt1 = child.GetChild(0).GetComponent<Text>();
        // In BuildItem2 the button is child 1 and the capacity text is child 2.
        Text txt2 = child.GetChild(2).GetComponent<Text>();
        Button btn1 = child.GetChild(1).GetComponent<Button>();
        txt1.text = conf.name;
        // A negative capacity is shown as a fixed text label instead of a number.
        if (conf.capacity < 0)
        {
            txt2.text = "不限";
        }
        else
        {
            txt2.text = conf.capacity.ToString();
        }
        btn1.onClick.RemoveAllListeners();
        btn1.onClick.AddListener(delegate () { OnBuildClick(conf.kind); });
        child.gameObject.SetActive(true);
        height += child.GetComponent<RectTransform>().sizeDelta.y;
    }

    private void OnUpgradeClick(int kind, int ident)
    {
        // If no record matches kind and ident, the click does nothing.
        HardwareData data = StageManager.Instance.SchoolInfo.HardwareInfo.GetHardware(kind, ident);
        if (data != null)
        {
            ShowUpgradeData(data);
        }
    }

    private void OnBuildClick(int kind)
    {
        ShowBuildData(kind);
    }

    /// <summary>
    /// The dropdown lists every level of the kind. The first option is preselected by setting value
    /// 0 and writing the caption directly, with its build_cost as the cost.
    /// </summary>
    private void ShowBuildData(int kind)
    {
        bool first = false;
        HardwareKind conf = ConfManager.Instance.HardwareKinds[kind];
        TitleText.text = "建造" + conf.name;
        AreaText.text = conf.area.ToString();
        LevelDrop.options.Clear();
        LevelDrop.onValueChanged.RemoveAllListeners();
        // The listener maps the caption text back to a level by name, so with duplicate level
        // names the first match wins.
        LevelDrop.onValueChanged.AddListener(delegate (int value) {
            foreach (HardwareLevel hconf in conf.HardwareLevels.Values)
            {
                if (LevelDrop.captionText.text == hconf.name)
                {
                    CostText.text = hconf.build_cost.ToString();
                    break;
                }
            }
        });
        Dropdown.OptionData data;
        foreach (HardwareLevel hconf in conf.HardwareLevels.Values)
        {
            data = new Dropdown.OptionData();
            data.text = hconf.name;
            LevelDrop.options.Add(data);
            if (!first)
            {
                first = true;
                LevelDrop.value = 0;
                LevelDrop.captionText.text = data.text;
                CostText.text = hconf.build_cost.ToString();
            }
        }
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(OnCancelClick);
        ConfirmButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.AddListener(delegate () { OnBuildConfirm(conf); });
        ConfirmButton.transform.GetChild(0).GetComponent<Text>().text = "建造";
        PromptText.gameObject.SetActive(false);
        PromptPanel.SetActive(true);
    }

    private void ShowUpgradeData(HardwareData info)
    {
        HardwareKind conf = ConfManager.Instance.HardwareKinds[info.Kind];
        TitleText.text = "升级" + conf.name;
        AreaText.text = conf.area.ToString();
        LevelDrop.options.Clear();
        // Only one option is offered, so no change listener is needed.
        LevelDrop.onValueChanged.RemoveAllListeners();
        Dropdown.OptionData data = new Dropdown.OptionData();
        // Only the next level is offered, which requires HardwareLevels to contain Level+1. The
        // cost shown is the current level's upgrade_cost.
        data.text = conf.HardwareLevels[info.Level+1].name;;
        LevelDrop.options.Add(data);
        LevelDrop.value = 0;
        LevelDrop.captionText.text = data.text;
        CostText.text = conf.HardwareLevels[info.Level].upgrade_cost.ToString();
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(OnCancelClick);
        ConfirmButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.AddListener(delegate () { OnUpgradeConfirm(info); });
        ConfirmButton.transform.GetChild(0).GetComponent<Text>().text = "升级";
        PromptText.gameObject.SetActive(false);
        PromptPanel.SetActive(true);
    }

    private void ShowExpandData()
    {
        bool first = false;
        TitleText.text = "扩建校园";
        AreaText.text = "----";
        LevelDrop.options.Clear();
        LevelDrop.onValueChanged.RemoveAllListeners();
        // The options are SchoolAreas keys as strings, so parsing the caption finds the matching
        // key, whose value is the cost.
        LevelDrop.onValueChanged.AddListener(delegate (int value) {
            int area = int.Parse(LevelDrop.captionText.text);
            foreach (KeyValuePair<int, int> pair in ConfManager.Instance.SchoolAreas)
            {
                if (area == pair.Key)
                {
                    CostText.text = pair.Value.ToString();
                    break;
                }
            }
        });
        Dropdown.OptionData data;
        // Example: if the first pair is (100, 5000), the dropdown shows "100" and the cost shows
        // "5000". Confirming then charges 5000 and passes 100 to IncreaseArea.
        foreach (KeyValuePair<int, int> pair in ConfManager.Instance.SchoolAreas)
        {
            data = new Dropdown.OptionData();
            data.text = pair.Key.ToString();
            LevelDrop.options.Add(data);
            if (!first)
            {
                first = true;
                LevelDrop.value = 0;
                LevelDrop.captionText.text = data.text;
                CostText.text = pair.Value.ToString();
            }
        }
        CancelButton.onClick.RemoveAllListeners();
        CancelButton.onClick.AddListener(OnCancelClick);
        ConfirmButton.onClick.RemoveAllListeners();
        ConfirmButton.onClick.AddListener(OnExpandConfirm);
        ConfirmButton.transform.GetChild(0).GetComponent<Text>().text = "扩建";
        PromptText.gameObject.SetActive(false);
        PromptPanel.SetActive(true);
    }

    private void OnCancelClick()
    {
        PromptPanel.SetActive(false);
    }


    /// <summary>
    /// The checks run in order: resolve the level from the caption, check free area, then charge.
    /// Area is checked before DecreaseMoney so nothing is charged when space is short. Example:
    /// total 1000, used 900 and kind area 150 leave 100 free, which is less than 150, so the build
    /// is rejected.
    /// </summary>
    private void OnBuildConfirm(HardwareKind conf)
    {
        HardwareLevel level_conf = null;
        foreach (HardwareLevel item in conf.HardwareLevels.Values)
        {
            if (LevelDrop.captionText.text == item.name)
            {
                level_conf = item;
                break;
            }
        }
        if (level_conf == null)
        {
            ShowPrompt("数据错误！");
            return;
        }
        int used_area = int.Parse(UsedAreaText.text);
        int total_area = int.Parse(TotalAreaText.text);
        if (total_area - used_area < conf.area)
        {
            ShowPrompt("学校面积不够！");
            return;
        }
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(level_conf.build_cost))
        {
            ShowPrompt("建造费用不足！");
            return;
        }
        StageManager.Instance.SchoolInfo.HardwareInfo.BuildHardware(conf.kind, level_conf.level);
        PromptPanel.SetActive(false);
        // Reloading the left list shows the new building and recomputes UsedAreaText.
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(ref index, ref height); });
    }

    private void OnUpgradeConfirm(HardwareData info)
    {
        // The level lookup only checks that the caption names a known level. The upgrade itself is
        // applied by kind and ident, and the cost comes from the current level.
        int level = -1;
        int cost = -1;
        foreach (HardwareLevel item in ConfManager.Instance.HardwareKinds[info.Kind].HardwareLevels.Values)
        {
            if (LevelDrop.captionText.text == item.name)
            {
                level = item.level;
                break;
            }
        }
        if (level < 0)
        {
            ShowPrompt("数据错误！");
            return;
        }
        cost = ConfManager.Instance.HardwareKinds[info.Kind].HardwareLevels[info.Level].upgrade_cost;
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(cost))
        {
            ShowPrompt("升级费用不足！");
            return;
        }
        StageManager.Instance.SchoolInfo.HardwareInfo.UpgradeHardware(info.Kind, info.Ident);
        PromptPanel.SetActive(false);
        LeftList.LoadData(delegate (ref int index, ref float height) { ShowLeftData(ref index, ref height); });
    }

    private void OnExpandConfirm()
    {
        // The cost is read back from CostText, which the dropdown listener keeps in step with the
        // selection, so the shown cost is what gets charged.
        int cost = int.Parse(CostText.text);
        int area = int.Parse(LevelDrop.captionText.text);
        if (!StageManager.Instance.SchoolInfo.DecreaseMoney(cost))
        {
            ShowPrompt("扩建费用不足！");
            return;
        }
        StageManager.Instance.SchoolInfo.IncreaseArea(area);
        PromptPanel.SetActive(false);
        // Refreshing the label matters because OnBuildConfirm takes the total area from it.
        TotalAreaText.text = StageManager.Instance.SchoolInfo.Area.ToString();
    }

    /// <summary>
    /// The message appears inside the still-open prompt panel; the next Show*Data hides it again.
    /// </summary>
    private void ShowPrompt(string msg)
    {
        PromptText.text = msg;
        PromptText.gameObject.SetActive(true);
    }
}
