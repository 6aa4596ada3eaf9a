/*
 * Base for popup event handlers. Handle plays the popup sound, shows the panel, keeps the event
 * and then calls the subclass's OnHandle. Finish runs OnFinish, hands the event back through
 * DeallocEvent, hides the panel and drops the reference.
 */
using HeadMaster.Data;
using HeadMaster.Conf;
using UnityEngine;

namespace HeadMaster.Event
{
    public abstract class EventHandler
    {
        protected EventInfo     _event_info;
        protected GameObject    _show_panel;
        protected SchoolInfo    _school_info;
        protected PopupMsg      _popup_msg;
        protected PopupControl  _popup_control;
        protected IEventManager _event_manager;

        public EventHandler(GameObject panel, SchoolInfo school, IEventManager manager)
        {
            // This is left null here, so each subclass must set _popup_msg in its constructor
            // before Handle runs, because Handle reads its sound.
            _popup_msg     = null;
            _event_info    = null;
            _show_panel    = panel;
            _school_info   = school;
            _event_manager = manager;
            _popup_control = panel.GetComponent<PopupControl>();
        }

        public void Handle(EventInfo info)
        {
            _popup_control.PlaySound(_popup_msg.sound);
            _show_panel.SetActive(true);
            _event_info = info;
            OnHandle(info);
        }

        public void Finish()
        {
            OnFinish();
            // OnFinish runs first so that it can still read _event_info before the event is handed
            // back.
            _event_manager.DeallocEvent(_event_info);
            _show_panel.SetActive(false);
            _event_info = null;
        }

        // 事件操作逻辑
        protected abstract void OnHandle(EventInfo info);
        // 事件完成逻辑
        protected abstract void OnFinish();
    }
}
