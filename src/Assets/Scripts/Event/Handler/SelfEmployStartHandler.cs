/*
 * Binds the popup text keyed "SelfEmployStart", the name SelfEmployTrigger.OnStart gives its
 * event. All other behaviour is inherited from CommonHandler.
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
    // 自聘开始事件处理器
    //
    /////////////////////////////////////////////////////
    public class SelfEmployStartHandler : CommonHandler
    {
        // 构造函数
        public SelfEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SelfEmployStart"];
        }
    }
}
