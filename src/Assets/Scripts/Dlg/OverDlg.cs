/*
 * Game-over dialog built on PauseDlg. Show may play an interstitial ad, then drops the panel in
 * from y 1400. Only when that tween finishes does it run the base pause show and set up the reward
 * box. HighScore fills the run's stats into the panel, and SubmitScore wraps the name-entry strip.
 * Commit saves the entered name, score and time to LocalDB. ShowSubmit, stopSubmit and HideSubmit
 * then chain through tween callbacks: the strip slides in, holds, and slides off to the right.
 */
using IceEngine.Interfaces;
using IceEngine.Utils;
using IceEngine.Patterns;
using UnityEngine;

public class OverDlg : PauseDlg {
	/// <summary>
	/// These are static, so the panel's resting position is captured on the first Show of any
	/// OverDlg. It is taken before the panel is moved off-screen, and later instances share it.
	/// </summary>
	private static bool isInitPanelPos = false;
	private static Vector3 panelInitialPos;
	
	private HighScore high;
	private SubmitScore submit;
	
	private Transform panel;
	private UIInput input;
	private float panelWidth;
	
	#region implement
	public override void Show () {
		// Random.Range with ints excludes the upper bound, so it returns 0..9. Values 0, 1 and 2
		// show the ad, a 3-in-10 chance.
		if(Random.Range(0, 10) < 3) {
			TaltetixFacade.Instance.ShowAd( AD_MODE.INTERSTITIAL, AD_POS.GAME_PASSLEVEL );
			Debug.LogWarning("AD_MODE.INTERSTITIAL, AD_POS.GAME_PASSLEVEL");
		}
		
		background.active = true;
		
		panel = transform.Find("Panel");
		panel.gameObject.active = true;
		if(!isInitPanelPos) {
			isInitPanelPos = true;
			panelInitialPos = panel.position;
		}
		
		input = transform.Find("SubmitText").GetComponent<UIInput>();
		
		// The collider width is measured once, on the first Show.
		if(panelWidth <= 0) {
			panelWidth = panel.GetComponent<BoxCollider>().bounds.size.x;
		}
		
		
		// The wrappers are created once and reused on later shows.
		if(high == null) {
			high = new HighScore(panel.Find("HighScore"));
		}
		if(submit == null) {
			submit = new SubmitScore(transform.Find("SubmitScore"));
		}
		high.active = true;
		
		panel.position = new Vector3(0, 1400, 0);
		Go.to(panel, 0.3f, new GoTweenConfig()
		              							.position(panelInitialPos, false)
							  					.setEaseType(GoEaseType.BackOut)
							  					.onComplete(delegate(AbstractGoTween c) { 
														// Calling base.Show here delays the pause flag, the
														// button slide-in and the reward-box setup until the
														// panel lands. PauseDlg skips its own ad when this
														// object is named "DlgOver".
														base.Show();
														GameBox.initBox(transform.Find("GameRewardBox"));
													})
							 	);
	}
	
	public override void Hide () {
		// The panel's exit tween starts, but base.Hide runs at once without waiting for it.
		Go.to(panel, 0.3f, new GoTweenConfig()
		              							.position(new Vector3(0, 1400, 0), false)
							  );
		base.Hide ();
	}
	
	public bool isHidden() {
		// Unity's bool conversion is false for a destroyed object, so a destroyed dialog counts as
		// hidden.
		return !gameObject || !gameObject.active;
	}
	#endregion
	
	#region event handle
	void OnClick() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		GameObject obj = UICamera.lastHit.collider.gameObject;
		switch (obj.name) {
			case "Menu":
				Hide();
				app.SendNotification(Notifications.SHOW_MAIN);
				break;
			case "Restart":
				// Restart deactivates the whole parent hierarchy instead of running the Hide
				// animation.
				transform.parent.gameObject.SetActiveRecursively(false);
				app.SendNotification(Notifications.RESTART_GAME);
				break;
			case "Option":
				Hide();
				app.SendNotification(Notifications.SHOW_OPTION);
				break;
			case "Submit":
				Commit();
				break;
			case "Box":
			case "NoReward":
				GameBox.acceptReward(transform.Find("GameRewardBox"));
				break;
		}
	}
	void OnStartEnter() {
		submit.ClearEnterField();
	}
	#endregion
	
	void ShowSubmit() {
		submit.active = true;
		// The strip tweens to x = 0 and keeps its current y. stopSubmit reads submit.position only
		// after this tween lands, so its one-second tween aims at where the strip already is. That
		// works as a one-second hold before HideSubmit moves it to x = 1400.
		Go.to(transform.Find("SubmitScore"), 0.3f, new GoTweenConfig()
		                             .position(new Vector3(0, submit.position.y, 0), false)
									 .onComplete(delegate(AbstractGoTween c) { 
										stopSubmit();
									}));
	}
	void stopSubmit() {
		Go.to(transform.Find("SubmitScore"), 1f, new GoTweenConfig()
									.position(submit.position, false)
									.onComplete(delegate(AbstractGoTween c) { 
										HideSubmit();
									}));
	}
	void HideSubmit() {
		Go.to(transform.Find("SubmitScore"), 0.3f, new GoTweenConfig()
									.position(new Vector3(1400, submit.position.y, 0), false));
	}
	
	
	void Commit() {
		// The text field and Submit button are switched off, so no further submit can be clicked
		// while they stay inactive. Show does not turn them back on.
		transform.Find("SubmitText").gameObject.SetActiveRecursively(false);
		transform.Find("Submit").gameObject.SetActiveRecursively(false);
		string name = input.text;
		// The name "Player1" is used when the input is null, empty, or still shows the
		// "ENTER_NAME" placeholder. The placeholder is then written back for the next entry.
		LocalDB.addScore((name == "ENTER_NAME" || name == string.Empty || name == null ? "Player1" : name), GameUI.instance.score, TimeUtil.FormatMilliSecondsToString(GameUI.instance.time, 2, false));
		input.text = "ENTER_NAME";
		ShowSubmit();
	}
}

/// <summary>
/// Wraps the stats panel. Setting active to true also fills the distance, score, time and gold
/// labels from GameUI and LocalDB. The Record animation shows frame 1 when the score beats the
/// stored high score, otherwise frame 0. There is no getter.
/// </summary>
class HighScore {
	public Transform trans;
	
	public HighScore(Transform trans) {
		this.trans = trans;
	}
	
	public virtual bool active {
		set {
			trans.gameObject.SetActiveRecursively(value);
			if(value) {
				GameUI game = GameUI.instance;
				trans.Find("Distance").GetComponent<UILabel>().text = game.distance.ToString();
				trans.Find("Score").GetComponent<UILabel>().text = game.score.ToString();
				trans.Find("Time").GetComponent<UILabel>().text = game.timeStr;
				trans.Find("Gold").GetComponent<UILabel>().text = LocalDB.gold.ToString();
				UISpriteAnimation record = trans.Find("Record").GetComponent<UISpriteAnimation>();
				record.RebuildSpriteList();
				if(game.score > game.highScore) {
					record.gotoAndStop(1);
				} else {
					record.gotoAndStop(0);
				}
			}
		}
	}
	
	public Vector3 position {
		get {
			return trans.position;
		}
		set {
			trans.position = value;
		}
	}
}

/// <summary>
/// Reuses HighScore's transform and position. Setting active only toggles visibility and fills no
/// labels. ClearEnterField is driven by OverDlg.OnStartEnter.
/// </summary>
class SubmitScore : HighScore {
	public SubmitScore(Transform trans) : base(trans) {
	}
	
	public override bool active {
		set {
			trans.gameObject.SetActiveRecursively(value);
		}
	}
	
	public void ClearEnterField() {
		trans.Find("EnterName").GetComponent<UIInput>().text = string.Empty;
	}
	
	public string name {
		get {
			return trans.Find("EnterName").GetComponent<UIInput>().text;
		}
	}
}
