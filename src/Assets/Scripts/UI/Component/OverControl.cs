/*
 * Shows the end-of-game summary panel and returns to the home screen from it. Show resets the
 * stage state, activates the panel and writes one text block from the stage's school and time
 * data. OnExitClick resets the state again, hides the banner and calls the game's Home.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Text;

using HeadMaster.Data;
using HeadMaster.Conf;

public class OverControl : MonoBehaviour {
	// 内容信息
	public Text ContentText;

	#region unity method

	public void OnExitClick() {
		StageManager.Instance.State = StageState.Init;
		CallAdmob.Instance.hideBannerRelative();
        GameControl.Instance.Home();
    }

	/// <summary>
	/// Every line after the money line is added only when its count is above zero, so a school with
	/// no achievements shows just the five base lines.
	/// </summary>
	public void Show() {
		StageManager.Instance.State = StageState.Init;
        this.gameObject.SetActive(true);
        var schoolinfo = StageManager.Instance.SchoolInfo;
		var timeman = StageManager.Instance.TimeManager;
		var content = new StringBuilder();
		content.Append($"{schoolinfo.Name}于{timeman.CurrentYear}年{timeman.CurrentMonth}月{timeman.CurrentDay}日破产\n");
		// Years elapsed is the current year minus one, so a school that ends in year 5 reports 4.
		content.Append($"历经{timeman.CurrentYear-1}载\n");
		content.Append($"当前教师{schoolinfo.TeacherInfo.TotalCount}人，学生{schoolinfo.StudentInfo.TotalCount}人\n");
        // SchoolLevels is indexed by the school's Level, which must be a key present in the
        // configuration.
        content.Append($"学校为{ConfManager.Instance.SchoolLevels[schoolinfo.Level].name}\n");
		content.Append($"剩余人民币{schoolinfo.Money}元\n");
		var totalcount = 0;
		// totalcount is reused for every category, and each read overwrites the previous value
		// before the check that follows it.
		totalcount = schoolinfo.StudentInfo.GetTotalCtest(StudentSkill.Math);
		if(totalcount > 0) {
			content.Append($"获得数学奥赛一等奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.GetTotalCtest(StudentSkill.Physics);
		if(totalcount > 0) {
			content.Append($"获得物理奥赛一等奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.GetTotalCtest(StudentSkill.Biology);
		if(totalcount > 0) {
			content.Append($"获得生物奥赛一等奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.GetTotalCtest(StudentSkill.Chemistry);
		if(totalcount > 0) {
			content.Append($"获得化学奥赛一等奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.GetTotalCtest(StudentSkill.Informatics);
		if(totalcount > 0) {
			content.Append($"获得信息奥赛一等奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.GetTotalFirst();
		if(totalcount > 0) {
			content.Append($"获得高考状元人数为{totalcount}\n");
		}
        // One admission line is written per configured university, in the order the
        // configuration's Values returns them.
        foreach(var univ in ConfManager.Instance.StudentUnivs.Values) {
			totalcount = schoolinfo.StudentInfo.GetTotalUniv(univ.id);
			if(totalcount > 0) {
				content.Append($"{univ.name}录取人数为{totalcount}\n");
			}
        }
		// Medal counts are read from MedalData by MedalType, not from the student skill totals
		// above.
		totalcount = schoolinfo.StudentInfo.MedalData.GetCount(MedalType.Mathematics);
		if(totalcount > 0) {
			content.Append($"获得菲尔兹数学奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.MedalData.GetCount(MedalType.Physics);
		if(totalcount > 0) {
			content.Append($"获得诺贝尔物理学奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.MedalData.GetCount(MedalType.Biology);
		if(totalcount > 0) {
			content.Append($"获得诺贝尔生物学奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.MedalData.GetCount(MedalType.Chemistry);
		if(totalcount > 0) {
			content.Append($"获得诺贝尔化学奖人数为{totalcount}\n");
		}
		totalcount = schoolinfo.StudentInfo.MedalData.GetCount(MedalType.Sports);
		if(totalcount > 0) {
			content.Append($"获得奥运会冠军人数为{totalcount}\n");
		}
		ContentText.text = content.ToString();
	}

	public void Hide() {
        this.gameObject.SetActive(false);
	}

	#endregion
}
