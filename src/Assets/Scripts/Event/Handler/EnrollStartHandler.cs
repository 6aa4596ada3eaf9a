/*
 * Opens the enrollment panel from the start-of-enrollment popup. Once that panel calls back, it
 * moves students into enrollment, computes enrollment statistics and finishes the event.
 */
using UnityEngine;
using UnityEngine.Events;
using HeadMaster.Base;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
    /////////////////////////////////////////////////////
    //
    // 学生招生开始事件处理器
    //
    /////////////////////////////////////////////////////
    public class EnrollStartHandler : CommonHandler
    {
        // 招生控制器
        protected EnrollControl _enroll_control;

        // 构造函数
        public EnrollStartHandler(GameObject panel, SchoolInfo school, IEventManager manager, GameObject enroll_panel) : 
            base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["EnrollStart"];
            // GetComponent returns null when enroll_panel has no EnrollControl, and OnClick would
            // then fail when it calls Show.
            _enroll_control = enroll_panel.GetComponent<EnrollControl>();
        }
        
        // 处理点击事件
        protected override void OnClick()
        {
            // Finish is deferred to Callback, so the event stays open while the enrollment panel
            // is shown, and closes only after EnterEnroll and EnrollStat have run.
            _enroll_control.Show(Callback);
        }

        // 回调函数
        protected virtual void Callback()
        {
            // 进入招生
            _school_info.StudentInfo.EnterEnroll();
            // 招生统计
            _school_info.EnrollInfo.EnrollStat();
            // 结束
            Finish();
        }
    }
}
