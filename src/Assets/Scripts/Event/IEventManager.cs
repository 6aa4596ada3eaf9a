/*
 * Interfaces for events and their sources. The first lets triggers and handlers allocate, append
 * and free event objects. The second has producers work, reset, initialise from and pack to a
 * Hashtable, and register named triggers.
 */
using System.Collections;

namespace HeadMaster.Event
{
    /// <summary>
    /// 事件管理接口（触发器与处理器使用）
    /// </summary>
    public interface IEventManager
    {
        EventInfo AllocEvent();             // 分配事件
        void AppendEvent(EventInfo info);   // 添加事件
        void DeallocEvent(EventInfo info);    // 回收事件
    }

    /// <summary>
    /// 事件生产接口
    /// </summary>
    public interface IEventProducer
    {
        void Work();
        void Reset();
        void Init(Hashtable table);
        Hashtable Pack();
        void RegisterTrigger(string name, EventTrigger trigger);
    }
}
