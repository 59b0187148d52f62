/*
 * Shows one citizen's number and name, plus a button that makes the active camera follow that
 * citizen. Init stores the character and wires the button, and OnFollowWorker is raised after
 * following starts so the owner can react.
 */
using System;
using Cameras;
using Gameplay.Units.Characters;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CitizenLabel : MonoBehaviour
{
	[SerializeField] 
	private TextMeshProUGUI numberLabel;

	[SerializeField]
	private TextMeshProUGUI nameLabel;
	
	[SerializeField]
	private Button showOnMapBtn;
	
	private Character _worker;
	public Character Worker => _worker;

	public Action OnFollowWorker;

	public void Init(Character worker)
	{
		_worker = worker;
		showOnMapBtn.onClick.AddListener(FollowWorker);
	}

	private void FollowWorker()
	{
		GameCamera.Active.FollowObject(_worker.transform);
		OnFollowWorker?.Invoke();
	}

	public void FillName(string name)
	{
		nameLabel.text = name;
	}

	public void FillNumber(int number)
	{
		// Pads to at least two digits: 7 shows "07" and 123 shows "123".
		numberLabel.text = number.ToString("00");
	}
}
