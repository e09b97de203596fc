/*
 * Confirm hides the dialog and sends REINFORCED_CAR with this GameObject. Cancel only hides it.
 */
using IceEngine.Patterns;
using UnityEngine;

public class ReinforcedConfirmedDlg : ConfirmDlg {
	protected override void OnConfirm () {
		Hide();
		Facade.Instance.SendNotification(Notifications.REINFORCED_CAR, gameObject);
	}
	
	protected override void OnCancel () {
		Hide();
	}
}
