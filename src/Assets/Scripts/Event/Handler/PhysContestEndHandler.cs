/*
 * Shows the popup for the end of the physics contest, reading each grade's count from the event
 * args under the keys 1, 2 and 3. The popup text gets only the year, the next year and the total.
 * When the button is clicked, each count is added to that grade's contest data and school prestige
 * is recomputed.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using HeadMaster.Data;
using HeadMaster.Conf;

namespace HeadMaster.Event
{
	//物理竞赛结束
	public class PhysContestEndHandler : CommonHandler
	{
		public PhysContestEndHandler(GameObject panel, SchoolInfo school, IEventManager manager) : base(panel, school, manager)
		{
			_popup_msg = ConfManager.Instance.PopupMsgs["PhysContestEnd"];
		}

		protected override void OnHandle(EventInfo info)
		{
			int year = _school_info.TimeManager.CurrentYear;
			int next_year = year + 1;
			int gradeI_count = int.Parse(info._args["1"].ToString());
			int gradeII_count = int.Parse(info._args["2"].ToString());
			int gradeIII_count = int.Parse(info._args["3"].ToString());
			int total = gradeI_count + gradeII_count + gradeIII_count;
			_popup_control.SetTitle(_popup_msg.title);
			_popup_control.SetContent(string.Format(_popup_msg.content,
				year, next_year, total));
			_popup_control.SetButton(PopupButton.Middle, _popup_msg.middle, OnClick);
		}

		/// <summary>
		/// A grade with a zero count or no GradeInfo is skipped. Prestige is recalculated before
		/// Finish so that it includes the new counts.
		/// </summary>
		protected override void OnClick()
		{
			GradeInfo info;
			int count = 0;
			for (int i = 1; i <= 3; i++)
			{
				info = _school_info.StudentInfo.GetGradeInfo(i, false);
				count = int.Parse(_event_info._args[i.ToString()].ToString());
				if (count > 0 && info != null)
				{
					info.CTestData.AddCount((int)Contest.Phys, count);
				}

			}
			_school_info.CalcPrestige();
			Finish();
		}
	}
}
