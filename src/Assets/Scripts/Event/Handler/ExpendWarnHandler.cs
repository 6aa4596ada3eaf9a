/*
 * Warns of the coming large payment, with the current month in the text. Its single button sets
 * ActivityInfo.ExpendFlag and finishes.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine.Events;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 巨额开支预警处理器
    /// </summary>
    public class ExpendWarnHandler : CommonHandler
    {
        public ExpendWarnHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["ExpendWarn"];
        }

        protected override void OnHandle(EventInfo info)
        {
            _popup_control.SetTitle(_popup_msg.title);

            _popup_control.SetContent(string.Format(_popup_msg.content,
                _school_info.TimeManager.CurrentMonth));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        protected override void OnClick()
        {
            // Setting this flag is what lets ExpendPayTrigger raise the ExpendPay event on its
            // next Work call, and ExpendPayHandler clears it again.
            _school_info.ActivityInfo.ExpendFlag = true;
            Finish();
        }
    }
}
