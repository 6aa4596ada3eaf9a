/*
 * Binds the popup text keyed "HeadEmployStart", the same name HeadEmployTrigger.OnStart gives its
 * event. Everything besides that text is inherited from CommonHandler.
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
    // 校长招聘开始事件处理器
    //
    /////////////////////////////////////////////////////
    public class HeadEmployStartHandler : CommonHandler
    {
        // 构造函数
        public HeadEmployStartHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
        {
            _popup_msg = ConfManager.Instance.PopupMsgs["HeadEmployStart"];
        }
    }
}
