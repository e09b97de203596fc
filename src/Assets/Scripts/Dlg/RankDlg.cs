/*
 * Leaderboard screen. On the first Show it wraps the container's row transforms in RankItem
 * objects. Every Show then fills the rows in order from LocalDB.rankList, numbering from 1 and
 * hiding rows beyond the list's length.
 */
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using UnityEngine;

public class RankDlg : BaseUI {
	private readonly List<RankItem> items = new List<RankItem>();
	
	#region implement
	public override void Show() {
		//init items
		if(items.Count <= 0) {
			IceItemContainer container = transform.Find("DragPanel/ItemLayer").GetComponent<IceItemContainer>();
			container.Reposition();
			foreach (Transform item in container.Items) {
				items.Add(new RankItem(item));
			}
		}
		
		base.Show();
		
		//set display
		List<RankObj> ranks = LocalDB.rankList;
		RankObj rank = null;
		int i = 0;
		// For example, with 3 ranks and 10 rows, rows 1–3 are filled and shown and rows 4–10 are
		// hidden. Ranks beyond the row count are not shown.
		foreach (RankItem item in items) {
			if(i < ranks.Count) {
				rank = ranks[i];
				item.idx = i + 1;
				item.name = rank.name;
				item.score = rank.score;
				item.time = rank.time;
				item.active = true;
			} else {
				item.active = false;
			}
			i++;
		}
	}
	#endregion
	
	void OnClick() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		GameObject obj = UICamera.lastHit.collider.gameObject;
		if(obj.name.Equals("backBtn")){
			app.SendNotification(Notifications.SHOW_MAIN);	
			Hide();
		}
		if(obj.name.Equals("rate")) {
			app.SendNotification(Notifications.SHOW_RATE, gameObject);	
		}
	}
}

/// <summary>
/// Caches the four labels of one leaderboard row. Each setter skips the write when the label
/// already holds the value.
/// </summary>
class RankItem {
	private Transform m_trans;
	
	private UILabel _idx;
	private UILabel _nameField;
	private UILabel _score;
	private UILabel _time;
	
	public RankItem(Transform item) {
		m_trans = item;
		_idx = item.Find("idx").GetComponent<UILabel>();
		_score = item.Find("score").GetComponent<UILabel>();
		_time = item.Find("time").GetComponent<UILabel>();
		_nameField = item.Find("namefield").GetComponent<UILabel>();
		_idx.text = string.Empty;
		_score.text = string.Empty;
		_nameField.text = string.Empty;
	}
	
	public void Show() {
		
	}
	
	public bool active {
		get {
			return m_trans.gameObject.active;
		}
		set {
			m_trans.gameObject.SetActiveRecursively(value);
		}
	}
	
	public int idx {
		get {
			// An empty label reads as 0. Text that is not a number makes int.Parse throw a
			// FormatException.
			return int.Parse(_idx.text == string.Empty ? "0":_idx.text);
		}
		set {
			if(idx == value) return;
			_idx.text = value.ToString();
		}
	}
	
	public int score {
		get {
			return int.Parse(_score.text == string.Empty ? "0":_score.text);
		}
		set {
			if(score == value) return;
			_score.text = value.ToString();
		}
	}
	
	public string name {
		get {
			return _nameField.text;
		}
		set {
			if(_nameField.text == value) return;
			_nameField.text = value;
		}
	}
	
	public string time {
		get {
			return _time.text;
		}
		set {
			if(_time.text == value) return;
			_time.text = value;
		}
	}
}
