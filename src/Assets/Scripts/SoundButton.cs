/*
 * Two-state sound toggle: clicks flip LocalDB.soundOff, and Update re-applies it every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundButton : MonoBehaviour 
{
	public List<GameObject> btns = new List<GameObject>(3);

	void Awake()
	{
		enabled = true;
	}
	
	void Update()
	{
		soundOff = LocalDB.soundOff;
	}
	
	void OnClick()
	{
		var name = UICamera.lastHit.collider.gameObject.name;
		switch (name) {
		case "SoundOn":
			soundOff = true;
			break;
		case "SoundOff":
			soundOff = false;
			break;
		}
	}
	
	/// <summary>
	/// Setting this also sends a soundOff notification, which UIMediator receives but does nothing
	/// with.
	/// </summary>
	public bool soundOff
	{
		set
		{
			LocalDB.soundOff = value;
			btns[0].SetActiveRecursively(!value);
			btns[1].SetActiveRecursively(value);
			TaltetixFacade.Instance.SendNotification("soundOff", value);
		}
	}
}
