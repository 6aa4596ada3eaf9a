/*
 * Default event popup: it shows the message held in _popup_msg with one middle button, whose click
 * finishes the event. It clears the buttons on finish so the next popup starts empty.
 */
using UnityEngine;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
	//通用处理
	public class CommonHandler : EventHandler
	{
		public CommonHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
		{

		}

		protected override void OnHandle(EventInfo info)
		{
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(_popup_msg.content);
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		protected override void OnFinish()
		{
			_popup_control.ResetButton();
		}

		protected virtual void OnClick()
		{
			Finish();
		}
	}
}
