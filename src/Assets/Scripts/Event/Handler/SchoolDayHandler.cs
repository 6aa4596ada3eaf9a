/*
 * Two handlers around the school anniversary. The ask popup offers to hold it for the wish_fee of
 * the school's level, and paying sets ActivityInfo.SchoolDayFlag, which lets SchoolDayHoldTrigger
 * raise the hold event. The hold popup shows the fee and the donation carried in the event's
 * "money" argument. It then adds that donation to the school's money and clears the flag.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine.Events;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 询问开办校庆提示处理器
    /// </summary>
    public class SchoolDayAskHandler : CommonHandler
    {
        public SchoolDayAskHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SchoolDayAsk"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int cost = ConfManager.Instance.SchoolLevels[_school_info.Level].wish_fee;

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, _school_info.TimeManager.CurrentYear, cost));
            _popup_control.SetButton(PopupButton.Left, _popup_msg.left, OnClick);
            // The left button uses the inherited OnClick, and only the right button charges the
            // fee.
            _popup_control.SetButton(PopupButton.Right, _popup_msg.right, OnHoldClick);
        }

        protected void OnHoldClick()
        {
            int cost = ConfManager.Instance.SchoolLevels[_school_info.Level].wish_fee;
            // If the money is short, a prompt appears and the popup stays open with the flag
            // unchanged.
            if (_school_info.DecreaseMoney(cost) == false)
            {
                _popup_control.SetPrompt(ConfManager.Instance.PromptKeys["MoneyLess"]);
                return;
            }

            _school_info.ActivityInfo.SchoolDayFlag = true;
            Finish();
        }
    }

    /// <summary>
    /// 开办校庆提示处理器
    /// </summary>
    public class SchoolDayHoldHandler : CommonHandler
    {
        public SchoolDayHoldHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SchoolDayHold"];
        }

        protected override void OnHandle(EventInfo info)
        {
            int cost  = ConfManager.Instance.SchoolLevels[_school_info.Level].wish_fee;
            // The trigger stores GenerateDonate's result as an object, so it is converted through
            // ToString and int.Parse.
            int money = int.Parse(info._args["money"].ToString());

            _popup_control.SetTitle(_popup_msg.title);
            _popup_control.SetContent(string.Format(_popup_msg.content, _school_info.TimeManager.CurrentYear, cost, money));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
        }

        protected override void OnClick()
        {
            // Reads the same argument again from the stored _event_info. For example, with cost
            // 5000 and donation 8000 shown, 8000 is added.
            _school_info.IncreaseMoney(int.Parse(_event_info._args["money"].ToString()));
            _school_info.ActivityInfo.SchoolDayFlag = false;
            Finish();
        }
    }
}
