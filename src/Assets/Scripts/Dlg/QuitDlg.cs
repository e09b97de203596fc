/*
 * Quit confirmation dialog. OnBtnClick sends confirmBtn to the store page (then hides), noBtn to
 * cancel, yesBtn to quitting the application, and moreBtn to the more-games screen. Show only
 * calls the base version.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

public class QuitDlg : ConfirmDlg {
	
	#region implement
	public override void Show () {
		base.Show();
	}
	#endregion
	
	#region implement
	protected override void OnConfirm () {
		Hide();
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.pelrevik.DeathMoto");
	}
	
	protected void OnExit () {
		Application.Quit();
		Debug.Log("OnExit");
	}
	
	public override void OnBtnClick() {
		Facade.Instance.SendNotification(Notifications.PLAY_SOUND, "click");
		
		GameObject obj = UICamera.lastHit.collider.gameObject;
		switch (obj.name) {
			case "confirmBtn":
				OnConfirm();
				break;
			case "noBtn":
				OnCancel();
				break;
			case "yesBtn":
				OnExit();
				break;
			case "moreBtn":
				TaltetixFacade.Instance.ShowMoreGame(true);
				break;
		}
	}
	#endregion
}
