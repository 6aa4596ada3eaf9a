using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
	//生物竞赛开始
	public class BoigContestBeginHandler : CommonHandler
	{
		public BoigContestBeginHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
		{
			_popup_msg = ConfManager.Instance.PopupMsgs["BoigContestBegin"];
		}

		protected override void OnHandle(EventInfo info)
		{
			int year = _school_info.TimeManager.CurrentYear;
			int next_year = year + 1;
			int gradeI_count = _school_info.StudentInfo.GradeSkillCount(1, StudentSkill.Biology, true);
			int gradeII_count = _school_info.StudentInfo.GradeSkillCount(2, StudentSkill.Biology, true);
			int gradeIII_count = _school_info.StudentInfo.GradeSkillCount(3, StudentSkill.Biology, true);
			int total = gradeI_count + gradeII_count + gradeIII_count;

			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content,
				year, next_year, total, gradeIII_count, gradeII_count, gradeI_count));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}
	}
}
