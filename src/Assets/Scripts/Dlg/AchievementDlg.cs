/*
 * Shows an achievement list whose rows are scene objects paired by position with
 * LocalDB.achievementsStatusList, and lets the player collect each unlocked reward. AchievementDlg
 * builds one AchievementItem per GameObject in items on its first Show and reuses them afterwards.
 * Every Show sets each item's active flag again, which reloads its labels and shows or hides its
 * new sprite and receive button from LocalDB. Clicks on receiveBtn0 to receiveBtn4 go to the item
 * at that position, which adds its gold and saves, and the dialog then redraws by calling Show
 * again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public class AchievementDlg : BaseUI {
	public List<GameObject> items;
	private List<AchievementItem> achievementItems = new List<AchievementItem>();
	
	public AchievementDlg() {
	}

	public override void Show() {
		base.Show();
		
		// Items are created only once, and item i is bound to list entry i, so items must not have
		// more entries than LocalDB.achievementsStatusList; later calls only refresh the existing
		// rows.
		if (achievementItems.Count == 0) {
			int dbIdx = 0;
			foreach (GameObject g in items) {
				AchievementItem a = new AchievementItem(g.transform, LocalDB.achievementsStatusList[dbIdx].index, dbIdx);
				achievementItems.Add(a);
				a.active = true;
				++dbIdx;
			}
		} else {
			foreach(AchievementItem p in achievementItems) {
				p.active = true;
			}
		}
	}
	
	/// <summary>
	/// Returns false until the first Show has built the items, because the list is empty before
	/// that.
	/// </summary>
	public bool hasNewAchievements() {
		foreach (AchievementItem ai in achievementItems) {
			if(ai.isNewAchievement()) {
				return true;
			}
		}
		
		return false;
	}

	private void OnClick() {
		IFacade facade = Facade.Instance;
		facade.SendNotification("playSound", "click");
		GameObject ui = UICamera.lastHit.collider.gameObject;
		if (ui.name.Equals("backBtn")) {
			facade.SendNotification("showMain");
			Hide();
		}
		else if (ui.name.Equals("rate")) {
			facade.SendNotification("showRate", gameObject);
		}
		else {
			// Each button name's digit selects the item at that position, so only the first five
			// rows can be collected here.
			if (ui.name.Equals("receiveBtn0")) {
				achievementItems[0].processReceiveClick();
			}
			else if (ui.name.Equals("receiveBtn1")) {
				achievementItems[1].processReceiveClick();
			}
			else if (ui.name.Equals("receiveBtn2")) {
				achievementItems[2].processReceiveClick();
			}
			else if (ui.name.Equals("receiveBtn3")) {
				achievementItems[3].processReceiveClick();
			}
			else if (ui.name.Equals("receiveBtn4")) {
				achievementItems[4].processReceiveClick();
			}
			
			// Runs after every click that is not back or rate, even for names that match no
			// branch, so the rows redraw with the new status.
			Show();
		}
	}
}

/// <summary>
/// Binds one achievement row's child widgets to an entry of LocalDB.achievementsStatusList and
/// reads most values straight from that list instead of keeping copies.
/// </summary>
class AchievementItem{
	private Transform m_trans;
	
	private UILabel _meter;
	private UILabel _name;
	private UILabel _introduction;
	private UISprite _new;
	private Transform _receiveBtn;
	
	private int _status;
	private int index;

	/// <summary>
	/// The row needs children named meter, introduction, name and new, plus receiveBtn followed by
	/// index; the starting _status comes from the entry at indexDB, while every other member uses
	/// index.
	/// </summary>
	public AchievementItem(Transform item, int indexDB, int index) {
		this.m_trans = item;
		this._meter = item.Find("meter").GetComponent<UILabel>();
		this._introduction = item.Find("introduction").GetComponent<UILabel>();
		this._name = item.Find("name").GetComponent<UILabel>();
		this._new = item.Find("new").GetComponent<UISprite>();
		this._receiveBtn = item.Find("receiveBtn" + index);//存储对应子物体
		this.index = index;
		this._status = LocalDB.achievementsStatusList[indexDB].status;
	}

	public void Show() {

	}

	public bool active {
		get {
			return this.m_trans.gameObject.active;
		}
		// Either value first copies meter, introduction and name from LocalDB into the labels. It
		// then shows the new sprite and receive button only while the entry's status equals
		// UNLOCKED_ACHIEVEMENT, so assigning true is also how a row is refreshed.
		set {
			meter = LocalDB.achievementsStatusList[index].meter;
			introduction = LocalDB.achievementsStatusList[index].introduction;
			name = LocalDB.achievementsStatusList[index].name;
			this.m_trans.gameObject.active = value;
			if (LocalDB.achievementsStatusList[index].status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT) {
				_new.gameObject.SetActiveRecursively (true);
				_receiveBtn.gameObject.SetActiveRecursively(true);
			}
			else {
				_new.gameObject.SetActiveRecursively (false);
				_receiveBtn.gameObject.SetActiveRecursively(false);
			}
		}
	}
	
	public bool isNewAchievement() {
		return status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT;
	}

	public int meter {
		get {
			return LocalDB.achievementsStatusList[index].meter;
		}
		set {
			// The label's current text is parsed, so it must already hold an integer before the
			// first assignment, or int.Parse throws.
			if (int.Parse (_meter.text) == value) {
				return;
			} 
			_meter.text = value.ToString ();
		}
	}
	
	public string introduction {
		get {
			return LocalDB.achievementsStatusList[index].introduction;
		}
		set {
			if (_introduction.text == value) {
				return;
			} 
			_introduction.text = value;
		}
	}
	
	public string name {
		get {
			return LocalDB.achievementsStatusList[index].name;
		}
		set {
			if (_name.text == value) {
				return;
			} 
			_name.text = value;
		}
	}
		
	/// <summary>
	/// The getter reads LocalDB, while the setter changes only the local _status copy.
	/// </summary>
	public int status {
		get {
			return LocalDB.achievementsStatusList[index].status;
		}		
		set {
			if (_status == value) {
				return;
			} 
			_status = value;
		}
	}
	
	/// <summary>
	/// Does nothing unless the stored status equals UNLOCKED_ACHIEVEMENT. Otherwise it adds the
	/// entry's gold, saves the entry by name with status 2, and hides both widgets at once without
	/// waiting for a refresh.
	/// </summary>
	public void processReceiveClick() {
		if(status != (int)Achievement_S.UNLOCKED_ACHIEVEMENT)
			return; 
		status = 2;
		//奖励到账，显示
		LocalDB.gold += LocalDB.achievementsStatusList[index].gold;
		LocalDB.saveAchievement(LocalDB.achievementsStatusList[index].name, 2);
		_receiveBtn.gameObject.SetActiveRecursively(false);
		_new.gameObject.SetActiveRecursively(false);
	}
}
