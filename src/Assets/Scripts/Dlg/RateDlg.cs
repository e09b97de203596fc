/*
 * Confirmation dialog whose confirm opens the game's store listing and then hides itself.
 */
using UnityEngine;
using IceEngine.Patterns;

public class RateDlg : ConfirmDlg {
	
	#region implement
	protected override void OnConfirm () {
		Application.OpenURL("http://play.google.com/store/apps/details?id=com.pelrevik.DeathMoto");
		Hide();
	}
	#endregion
}
