/*
 * Binds the popup text keyed "SelfEmployStop", the name SelfEmployTrigger.OnStop gives its event.
 * All other behaviour is inherited from CommonHandler.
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
    // 自聘结束事件处理器
    //
    /////////////////////////////////////////////////////
    public class SelfEmployStopHandler : CommonHandler
    {
        // 构造函数
        public SelfEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["SelfEmployStop"];
        }
    }
}
