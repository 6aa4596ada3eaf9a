/*
 * Enrollment dialog. Show opens it and fills the charge and cost dropdowns for the current school
 * level from config. The confirm button pays the chosen cost and starts enrollment with that cost
 * and charge. A failed payment leaves the dialog open with the MoneyLess prompt; a success hides
 * it and calls the callback passed to Show.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;
using HeadMaster.Conf;
using HeadMaster.Base;

public class EnrollControl : MonoBehaviour
{
	public Text PromptText;
	public Dropdown ChargeDrop;
	public Dropdown CostDrop;

	private UnityEngine.Events.UnityAction _close_event;

	void Awake()
	{
		_close_event = null;
		PromptText.gameObject.SetActive(false);
	}

	/// <summary>
	/// Takes options only from the first SchoolCharges list that holds any entry for this level,
	/// then stops. The first match is selected and written to the caption, which OnConfirmClick
	/// reads.
	/// </summary>
	private void InitChargeDrop()
	{
		bool first = false;
		ChargeDrop.options.Clear();
		Dropdown.OptionData data;
		int level = StageManager.Instance.SchoolInfo.Level;
		foreach (List<SchoolCharge> infos in ConfManager.Instance.SchoolCharges.Values)
		{
			foreach (SchoolCharge info in infos)
			{
				if (info.school_level == level)
				{
					data = new Dropdown.OptionData();
					data.text = info.charge.ToString();
					ChargeDrop.options.Add(data);
					if (!first)
					{
						first = true;
						ChargeDrop.value = 0;
						ChargeDrop.captionText.text = data.text;
					}
				}
			}
			if (first)
			{
				break;
			}
		}
	}

	/// <summary>
	/// Works like InitChargeDrop but over EnrollRandoms, using each entry's cost.
	/// </summary>
	private void InitCostDrop()
	{
		bool first = false;
		CostDrop.options.Clear();
		Dropdown.OptionData data;
		int level = StageManager.Instance.SchoolInfo.Level;
		foreach (List<EnrollRandom> infos in ConfManager.Instance.EnrollRandoms.Values)
		{
			foreach (EnrollRandom info in infos)
			{
				if (info.school_level == level)
				{
					data = new Dropdown.OptionData();
					data.text = info.cost.ToString();
					CostDrop.options.Add(data);
					if (!first)
					{
						first = true;
						CostDrop.value = 0;
						CostDrop.captionText.text = data.text;
					}
				}
			}
			if (first)
			{
				break;
			}
		}
	}

	public void Show(UnityEngine.Events.UnityAction close_event)
	{
		gameObject.SetActive(true);
		_close_event = close_event;

		InitChargeDrop();
		InitCostDrop();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnConfirmClick()
	{

		// Both values come from the caption texts, so int.Parse throws if a dropdown received no
		// options.
		int cost = int.Parse(CostDrop.captionText.text);
		int charge = int.Parse(ChargeDrop.captionText.text);
		if (!StageManager.Instance.SchoolInfo.DecreaseMoney(cost))
		{
			PromptText.text = ConfManager.Instance.PromptKeys["MoneyLess"];
			PromptText.gameObject.SetActive(true);
			return;
		}
		Hide();
		StageManager.Instance.SchoolInfo.EnrollInfo.StartEnroll(cost, charge);
		if (_close_event != null)
		{
			_close_event();
		}
	}
}
