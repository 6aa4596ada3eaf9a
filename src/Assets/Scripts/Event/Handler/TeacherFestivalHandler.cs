/*
 * Shows the Teachers' Day popup and finishes from its single button without changing any school
 * data.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine.Events;
using UnityEngine;

namespace HeadMaster.Event
{
    /// <summary>
    /// 教师节活动处理器
    /// </summary>
    public class TeacherDayWorkHandler : CommonHandler
    {
        public TeacherDayWorkHandler(GameObject panel, SchoolInfo school, IEventManager manager) :
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["TeacherDayWork"];
        }

        protected override void OnHandle(EventInfo info)
        {
            _popup_control.SetTitle(_popup_msg.title);
            // The three count slots are filled with 0. The S and A level names come from
            // TeacherLevels, indexed by the TeacherSLevel and TeacherALevel params.
            _popup_control.SetContent(string.Format(_popup_msg.content,
               0, 0, 
               ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherSLevel"]].name, 0,
               ConfManager.Instance.TeacherLevels[ConfManager.Instance.SchoolParams["TeacherALevel"]].name));
            _popup_control.SetButton(PopupButton.Middle, _popup_msg.middle,
                OnClick);
        }

        protected override void OnClick()
        {
            Finish();
        }
    }
}
