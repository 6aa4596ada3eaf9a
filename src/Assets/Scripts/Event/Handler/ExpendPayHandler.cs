/*
 * Shows the bill for the month's fixed spending and lets the player either pay it or close the
 * school. OnHandle fills the popup with wages, upkeep and last month's living fee. The pay button
 * charges their sum. The bankrupt button opens a confirmation prompt that shows the game-over
 * panel, marks the school broken and saves. Both finished paths clear ActivityInfo.ExpendFlag,
 * which ExpendWarnHandler sets and which makes ExpendPayTrigger raise this event.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine;
using UnityEngine.Events;

namespace HeadMaster.Event
{
    /// <summary>
    /// 巨额开支处理器
    /// </summary>
    public class ExpendPayHandler : CommonHandler
    {
        protected OverControl   _over_control;
        protected PromptControl _prompt_control;

        public ExpendPayHandler(GameObject panel, SchoolInfo school, IEventManager manager,
            GameObject over_panel, GameObject prompt_panel) : base(panel, school, manager)
        {
            _popup_msg      = ConfManager.Instance.PopupMsgs["ExpendPay"];
            _over_control   = over_panel.GetComponent<OverControl>();
            _prompt_control = prompt_panel.GetComponent<PromptControl>();
        }

        protected override void OnHandle(EventInfo info)
        {
            /// 计算经费使用情况
            int last_month = _school_info.TimeManager.CurrentMonth - 1;
            // Month 1 wraps around to 12: CurrentMonth 1 gives 0, which becomes 12.
            last_month = last_month <= 0 ? 12 : last_month;

            int wage         = _school_info.TeacherInfo.TotalWage();
            int keep         = _school_info.HardwareInfo.GetKeepFee();
            int live_current = _school_info.LastLiveFee;
            int live_fee     = ConfManager.Instance.SchoolParams["LiveFee"];
            // The configured LiveFee is only shown in the text. The charged total uses the
            // school's LastLiveFee instead, e.g. 3000 wages + 500 upkeep + 200 live fee gives
            // 3700.
            int total_fee    = wage + keep + live_current;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, wage,
                keep, last_month, live_current, live_fee, total_fee));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnBreakClick);
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnPayClick);
        }

        /// <summary>
        /// 选择破产按钮的回调
        /// </summary>
        private void OnBreakClick()
        {
            _prompt_control.SetTitle("破产提示");
            _prompt_control.SetContent("确认因为破产而关闭学校吗？");
            _prompt_control.Show(OnBreakCancel, OnBreakConfirm);
        }

        /// <summary>
        /// 替校长承担开支的回调
        /// </summary>
        private void OnPayClick()
        {
            int wage         = _school_info.TeacherInfo.TotalWage();
            int keep         = _school_info.HardwareInfo.GetKeepFee();
            int live_current = _school_info.LastLiveFee;
            int total_fee    = wage + keep + live_current;

            // When the money falls short, a prompt appears and the popup stays open, so the player
            // can still choose bankruptcy.
            if (_school_info.DecreaseMoney(total_fee) == false)
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }

            _school_info.ActivityInfo.ExpendFlag = false;
            Finish();
        }

        /// <summary>
        /// 显示破产提示框，选择取消按钮
        /// </summary>
        private void OnBreakCancel()
        {
            _prompt_control.Hide();
        }

        /// <summary>
        /// 显示破产提示框，选择确认按钮
        /// </summary>
        private void OnBreakConfirm()
        {
            _prompt_control.Hide();
            _over_control.Show();
            _school_info.ActivityInfo.ExpendFlag = false;
            _school_info.Break = true;
            Finish();
            // Saving runs after Finish, with Break already set to true.
            StageManager.Instance.SaveData(true);
        }
    }
}
