/*
 * Shows a list of every SchoolCorpor entry from ConfManager, each with a create or dismiss button.
 * Show activates the object, stores the close callback and has ListControl call ShowData, which
 * writes the Public totals and fills one item per entry through ShowItem while adding up the list
 * height. Clicks go through PromptControl: creating needs a confirmation, dismissing does not, and
 * both reload the list once the club list has changed. When SchoolInfo.Teach is false, either
 * button only shows the TeachLimit prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using HeadMaster.Conf;

public class CorporControl : MonoBehaviour
{
    #region 组件对象

    /** 财政总和 **/
    public Text TotalText;

    /** 对应变化 **/
    public Text ChangeText;

    /** 列表控制 **/
    public ListControl ListControl;

    /** 提示控制 **/
    public PromptControl PromptControl;

    #endregion
    #region 事件变量

    /** 关闭回调 **/
    private UnityEngine.Events.UnityAction _close_event;

    #endregion
    #region 初始方法

    /** 初始方法 **/
    private void Awake()
    {
        // 属性初始
        _close_event = null;
    }

    #endregion
    #region 显示操作

    /** 显示画面 **/
    public void Show(UnityEngine.Events.UnityAction close_event)
    {
        // 显示画面
        gameObject.SetActive(true);
        // Replaced on every Show; Awake sets it to null, so OnCloseClick before any Show only
        // hides the panel.
        _close_event = close_event;

        // 显示内容
        ListControl.LoadData(ShowData);
    }

    /** 隐藏画面 **/
    public void Hide()
    {
        // 隐藏画面
        gameObject.SetActive(false);
    }

    /** 关闭按钮点击 **/
    public void OnCloseClick()
    {
        // Hides first, so the callback runs with the panel already inactive.
        Hide();

        if (_close_event != null)
        {   // 执行关闭
            _close_event();
        }
    }

    #endregion
    #region 内容显示

    /** 显示列表数据 **/
    private void ShowData(ref int index, ref float height)
    {
        // 显示总计
        TotalText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.GetEffect((int)EffectType.Public));
        // ChangeText shows the Public effect from CorporInfo alone, while TotalText shows the
        // school-wide value; both use two decimal places, so 1250.5 is shown as "1250.50".
        ChangeText.text = string.Format("{0:F2}", StageManager.Instance.SchoolInfo.CorporInfo.GetEffect((int)EffectType.Public));

        // 每个社团
        foreach(var conf in HeadMaster.Conf.ConfManager.Instance.SchoolCorpors.Values)
        {   // 显示
            // index and height are ref parameters shared with ListControl; index advances once per
            // entry, so each entry gets its own child, in the order Values enumerates.
            ShowItem(index, conf, ref height);
            
            // 下一个
            ++index;
        }
    }

    /** 显示细目 **/
    private void ShowItem(int index, HeadMaster.Conf.SchoolCorpor conf, ref float height)
    {
        // 获取子项
        Transform item = ListControl.GetChild(index, "Prefab/CorporItem");

        // 序号
        item.GetChild(0).GetComponent<Text>().text = conf.id.ToString();

        // 名称
        item.GetChild(1).GetComponent<Text>().text = conf.name;

        // 描述
        item.GetChild(2).GetComponent<Text>().text = conf.desc;

        // 费用
        item.GetChild(3).GetComponent<Text>().text = conf.keep.ToString();

        // 点击
        var button = item.GetChild(4).GetComponent<Button>();
        // ShowItem adds a listener on every call, so clearing first keeps one listener per button
        // if ListControl hands back the same child on a later load.
        button.onClick.RemoveAllListeners();

        // 按钮
        if (!StageManager.Instance.SchoolInfo.CorporInfo.HasExist(conf.id) && conf.keep > StageManager.Instance.SchoolInfo.GetEffect((int)EffectType.Public))
        {   // 不可点击
            // Disabled only for a club not yet created whose keep exceeds the current Public
            // effect; with keep 500 and Public 300 the button is disabled and its label hidden,
            // while an existing club always gets the dismiss button whatever the funds.
            button.enabled = false;
            button.transform.GetChild(0).gameObject.SetActive(false);
        }
        else
        {   // 可点击
            button.enabled = true;
            button.transform.GetChild(0).gameObject.SetActive(true);

            if (StageManager.Instance.SchoolInfo.CorporInfo.HasExist(conf.id))
            {   // 已经存在了
                button.transform.GetChild(0).GetComponent<Text>().text = conf.dismiss;
                // The lambda captures this call's conf, so each button acts on its own entry.
                button.onClick.AddListener(() => { OnDismissClick(conf); });
            }
            else
            {   // 可以创建
                button.transform.GetChild(0).GetComponent<Text>().text = conf.create;
                button.onClick.AddListener(() => { OnCreateClick(conf); });
            }
        }

        // 显示子项
        item.gameObject.SetActive(true);
        // height grows by each item's sizeDelta.y, which is how the total list height is built.
        height += item.GetComponent<RectTransform>().sizeDelta.y;
    }

    /** 解散按钮点击 **/
    private void OnDismissClick(HeadMaster.Conf.SchoolCorpor conf)
    {
        // Dismissing happens at once with no confirmation, and the list is reloaded right after.
        if (StageManager.Instance.SchoolInfo.Teach)
        {
            // 删除社团
            StageManager.Instance.SchoolInfo.CorporInfo.DelCorpor(conf.id);

            // 重新刷新
            ListControl.LoadData(ShowData);
        }
        else
        {
            // 解散警告
            PromptControl.SetTitle("社团");
            PromptControl.SetContent(HeadMaster.Conf.ConfManager.Instance.PromptKeys["TeachLimit"]);
            // OnCreateCancel is reused only to close the warning, since no confirm callback is
            // given.
            PromptControl.Show(OnCreateCancel);
        }
    }

    /** 创建按钮点击 **/
    private void OnCreateClick(HeadMaster.Conf.SchoolCorpor conf)
    {
        if (StageManager.Instance.SchoolInfo.Teach)
        {
            // 创建警告
            PromptControl.SetTitle("社团");
            // conf.prompt is the key into PromptKeys; the format gets the name as {0}, keep as {1}
            // and the Public effect truncated to int as {2}.
            PromptControl.SetContent(string.Format(HeadMaster.Conf.ConfManager.Instance.PromptKeys[conf.prompt], conf.name, conf.keep, (int)StageManager.Instance.SchoolInfo.GetEffect((int)EffectType.Public)));
            PromptControl.Show(OnCreateCancel, () => { OnCreateConfirm(conf); });
        }
        else
        {
            // 创建警告
            PromptControl.SetTitle("社团");
            PromptControl.SetContent(HeadMaster.Conf.ConfManager.Instance.PromptKeys["TeachLimit"]);
            PromptControl.Show(OnCreateCancel);
        }
    }

    /** 创建取消 **/
    private void OnCreateCancel()
    {
        // 取消隐藏
        PromptControl.Hide();
    }

    /** 创建确认 **/
    private void OnCreateConfirm(HeadMaster.Conf.SchoolCorpor conf)
    {
        // 取消
        PromptControl.Hide();

        // 创建社团
        StageManager.Instance.SchoolInfo.CorporInfo.AddCorpor(conf.id);

        // 重新加载
        ListControl.LoadData(ShowData);
    }

    #endregion
}
