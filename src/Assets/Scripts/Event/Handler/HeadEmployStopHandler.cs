/*
 * Binds the popup text keyed "HeadEmployStop", the name HeadEmployTrigger.OnStop gives its event.
 * All other behaviour comes unchanged from CommonHandler.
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
    // 校长招聘结束事件处理器
    //
    /////////////////////////////////////////////////////
    public class HeadEmployStopHandler : CommonHandler
    {
        // 构造函数
        public HeadEmployStopHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HeadEmployStop"];
        }
    }
}
