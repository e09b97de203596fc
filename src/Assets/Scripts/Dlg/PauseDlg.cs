/*
 * Pause popup. Show sets Global.m_gamePause, shows an interstitial ad unless the object is named
 * "DlgOver", and slides the btns list in from the left with staggered distances and durations.
 * Hide runs a coroutine that slides the buttons out 0.1 s apart and calls RemoveSelf once the last
 * button's tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

public class PauseDlg : BasePopupUI {
	public List<Transform> btns;
	private List<Vector3> originPositions;
	
	void Awake () {
		enabled = false;
	}
	
	protected override bool selfEnabled {
        get { return gameObject.active; }
        set { gameObject.SetActiveRecursively(value); }
    }
	
	#region implement
	public override void Show() {
		Global.m_gamePause = true;
		if(!transform.name.Equals("DlgOver")){
			TaltetixFacade.Instance.ShowAd(AD_MODE.INTERSTITIAL, AD_POS.GAME_PAUSE);
			Debug.LogWarning("AD_MODE.INTERSTITIAL, AD_POS.GAME_PAUSE");
		}
		
		// Resting positions are captured only on the first Show. The buttons must be at rest then,
		// and btns must keep the same order and count, because entries are paired by index.
		if(originPositions == null) {
			originPositions = new List<Vector3>();
			foreach (Transform trans in btns) {
				originPositions.Add(trans.position);
			}
		}
		
		int i = 0;
		foreach (Transform trans in btns) {
			Vector3 pos = originPositions[i];
			// Button i starts 1000 + 500·i units left of its rest position and returns over 0.3 +
			// 0.1·i s. So i = 0 starts 1000 units away and takes 0.3 s, and i = 2 starts 2000 away
			// and takes 0.5 s.
			pos.x -= 1000 + 500 * i;
			trans.position = pos;
			Go.to(trans, 0.3f + 0.1f*i, new GoTweenConfig()
			                              							.position(originPositions[i], false));
			i++;
		}
		
		base.Show();
		GameBox.initBox(transform.Find("GameRewardBox"));
	}
	
	public override void Hide () {
		// Unity cannot start a coroutine on an inactive GameObject, so Hide does nothing when the
		// popup is already inactive.
		if(gameObject.active) {
			StartCoroutine(_Hide());
		}
	}
	
	IEnumerator _Hide() {
		int i = 0;
		foreach (Transform trans in btns) {
			Vector3 pos = originPositions[i];
			pos.x -= 1000;
			// Only the last button's tween removes the popup. With an empty btns list, RemoveSelf
			// is never reached.
			if(i == btns.Count - 1) {
				Go.to(trans, 0.2f, new GoTweenConfig()
				                             							.position(pos, false)
															  			.onComplete(delegate(AbstractGoTween c) { 
																				RemoveSelf();
																			}));
			} else {
				Go.to(trans, 0.2f, new GoTweenConfig()
				                             							.position(pos, false));
			}
			yield return new WaitForSeconds(0.1f); 
			i++;
		}
	}
	#endregion
	
	void OnClick() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		GameObject obj = UICamera.lastHit.collider.gameObject;
		switch (obj.name) {
			case "Continue":
				Hide();
				app.SendNotification(Notifications.RESUME_GAME);
				break;
			case "Menu":
				// Menu and Restart deactivate the parent hierarchy directly instead of animating
				// out.
				transform.parent.gameObject.SetActiveRecursively(false);
				app.SendNotification(Notifications.SHOW_MAIN);
				break;
			case "Restart":
				transform.parent.gameObject.SetActiveRecursively(false);
				app.SendNotification(Notifications.RESTART_GAME);
				break;
			case "Box":
			case "NoReward":
				GameBox.acceptReward(transform.Find("GameRewardBox"));
				break;
		}
	}
}
