/*
 * Runs the main menu. Start registers a UI mediator, sets the frame rate to 30, hooks the
 * free-gold handler through a timer, collects the named child buttons and calls Show. Show defers
 * LocalDB initialisation and the bottom banner ad to a timer, then slides every button in from
 * off-screen. Update pulses the play button every 25 frames and quits on Escape or Home. OnClick
 * reads the name of the collider under the last NGUI hit, sends the matching facade notification,
 * and hides the menu when another screen takes its place.
 */
using System.Collections.Generic;
using IceEngine.Patterns;
using IceEngine.Utils;
using UnityEngine;

public class MainMenu : BaseUI {
	public enum TWEEN_DIRECTION {
		VERTICAL,
		HORIZONTAL
	}

	/// <summary>
	/// Each name is looked up as a direct child in Start. showBtns reads the name of every entry,
	/// so each of these children must exist.
	/// </summary>
	private string[] btnNames = new string[]{"play","help","more","rank","option","achievement","title"};
	private List<Transform> btns;
	/// <summary>
	/// Counts frames since the menu started. At the 30 fps set in Start, a multiple of 25 arrives
	/// about every 0.83 s.
	/// </summary>
	private int frameCounter = 0;
	/// <summary>
	/// Records which way the last pulse went, so the next pulse tween goes the other way.
	/// </summary>
	private bool hasReachEnd = false;
	private Transform playBtn;
	
	void Awake(){
	}
	void Start () {
		Debug.LogWarning("Start");
		Facade.Instance.RegisterMediator(new UIMediator());
		Application.targetFrameRate = 30;
		
		// The handler is removed before it is added, so it stays registered at most once even if
		// this delegate runs again.
		IceTimer.Start(1f, 1, null, delegate {
			TaltetixListener.GetFreeGoldSuccessEvent -= getFreeGold;
			TaltetixListener.GetFreeGoldSuccessEvent += getFreeGold;
		}, true);
		
		// The list is built only once and reused on later calls.
		if(btns == null) {
			btns = new List<Transform>();
			
			foreach (var item in btnNames) {
				btns.Add(transform.Find(item));
			}
		}
		
		playBtn = transform.Find("play");
		
		Show();
	}
	
	void Update(){
		if(Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home)){
			TaltetixFacade.Instance.OnQuit();
		}
		
		frameCounter++;
		// Every 25th frame starts a 0.5 s scale tween. The target alternates between 1.05 and
		// 20/21 (about 0.952), so the play button grows and shrinks in turn.
		if(frameCounter%25 == 0) {
			
			if(hasReachEnd){
				Go.to(playBtn, 0.5f, new GoTweenConfig().scale(1.05f, false));
				hasReachEnd = false;
			} else {
				Go.to(playBtn, 0.5f, new GoTweenConfig().scale(20f/21f, false));
				hasReachEnd = true;
			}
		}
	}
	
	public void ShowBanner () {
		TaltetixFacade.Instance.ShowAd(AD_MODE.BANNER, AD_POS.MIDDLE_BOTTOM);
	}
	
	
	//event handle
	public void CallBack(){
		Facade.Instance.SendNotification(Notifications.SHOW_EXIT);
	}
	
	/********MediatorClient*********/
	public override void Show() {
		
		IceTimer.Start(2f, 1, null, delegate {		
			LocalDB.Init();
			TaltetixFacade.Instance.ShowAd(AD_MODE.BANNER, AD_POS.MIDDLE_BOTTOM);
		}, true);
		base.Show();
		
		showBtns();
	}
	
	
	void OnClick() {
		// Clicks are ignored while any popup is open.
		if(BasePopupUI.isPopupShow()) return;
		
		Facade.Instance.SendNotification(Notifications.PLAY_SOUND, "click");
		// The GameObject names of the buttons must match these case labels exactly. "rate" is
		// handled here even though it is not in btnNames.
		GameObject obj = UICamera.lastHit.collider.gameObject;
		switch (obj.name) {
			case "play":
				Facade.Instance.SendNotification(Notifications.SHOW_SELECT_CAR);
				Hide();
				break;
			case "help":
				Facade.Instance.SendNotification(Notifications.SHOW_HELP);
				Hide();
				break;
			// Unlike the other screen changes, "more" and "rate" leave the menu showing.
			case "more":
				TaltetixFacade.Instance.ShowMoreGame(true);
				break;
			case "rank":
				Facade.Instance.SendNotification(Notifications.SHOW_RANK);
				Hide();
				break;
			case "rate":
				Facade.Instance.SendNotification(Notifications.SHOW_RATE, gameObject);
				break;
			case "option":
				Facade.Instance.SendNotification(Notifications.SHOW_OPTION, gameObject);
				Hide();
				break;
			case "achievement":
				Facade.Instance.SendNotification(Notifications.SHOW_ACHIEVEMENT, gameObject);
				Hide();
				break;
		}
	}
	
	/*tween*/
	void showBtns(TWEEN_DIRECTION direction, Transform trans) {
		// The current local position is the resting spot. The button jumps 1500 units along x
		// (horizontal) or to y -1500 (vertical), then tweens back over 0.5 s with a cubic ease-in.
		// For example, a horizontal button resting at (200, 50) jumps to (1500, 50) and slides
		// back to (200, 50).
		Vector3 pos = trans.localPosition;
		Vector3 tempPos = pos;
		if(direction == TWEEN_DIRECTION.HORIZONTAL) {
			tempPos.x = 1500f;
			trans.localPosition = tempPos;
		} else {
			tempPos.y = -1500f;
			trans.localPosition = tempPos;
		}
		
		Go.to(trans, 0.5f, new GoTweenConfig()
		                   							.localPosition(pos, false)
													.setEaseType(GoEaseType.CubicIn));
	}
	
	/// <summary>
	/// Play and title slide in horizontally and the others vertically. Any transform whose name is
	/// not listed is skipped.
	/// </summary>
	void showBtns() {
		foreach (Transform trans in btns) {
			if(trans.name == "play") {
				showBtns(TWEEN_DIRECTION.HORIZONTAL, trans);
				continue;
			}
			if(trans.name == "help") {
				showBtns(TWEEN_DIRECTION.VERTICAL, trans);
				continue;
			}
			if(trans.name == "more") {
				showBtns(TWEEN_DIRECTION.VERTICAL, trans);
				continue;
			}
			if(trans.name == "rank") {
				showBtns(TWEEN_DIRECTION.VERTICAL, trans);
				continue;
			}
			if(trans.name == "option") {
				showBtns(TWEEN_DIRECTION.VERTICAL, trans);
				continue;
			}
			if(trans.name == "achievement") {
				//check if new achievement
				if(LocalDB.hasNewAchievements > 0) {
					trans.Find("sign").gameObject.SetActiveRecursively(true);
					trans.Find("sign/Number").GetComponent<UILabel>().text = LocalDB.hasNewAchievements.ToString();
				} else {
					trans.Find("sign").gameObject.SetActiveRecursively(false);
				}
				
				showBtns(TWEEN_DIRECTION.VERTICAL, trans);
				continue;
			}
			if(trans.name == "title") {
				showBtns(TWEEN_DIRECTION.HORIZONTAL, trans);
				continue;
			}
		}
	}
	
	/// <summary>
	/// A static method group is used, so the -= in Start matches the earlier += and removes it.
	/// Amounts of zero or less are only logged. A positive amount is added to LocalDB.gold, then
	/// the gold label refresh and the free-gold popup are notified.
	/// </summary>
	private static void getFreeGold(int gold) {
		UnityEngine.Debug.LogWarning("get free gold, " + gold);
		if(gold > 0) {
			LocalDB.gold += gold;
			//update gold label
			Facade.Instance.SendNotification(Notifications.UPDATE_GOLD);
			Facade.Instance.SendNotification(Notifications.SHOW_FREE_GOLD, gold);
		}
	}
}
