/*
 * Help screen: backBtn sends showMain and hides the screen, and rate sends showRate with this
 * object; both checks run on every click.
 */
using UnityEngine;
using IceEngine.Interfaces;
using IceEngine.Patterns;

public class HelpDlg : BaseUI {
	public HelpDlg() {}
	public override void Show() {
		base.Show();
	}
	
	private void OnClick() {
		IFacade facade = Facade.Instance;
		facade.SendNotification("playSound", "click");
		GameObject ui = UICamera.lastHit.collider.gameObject;
		if (ui.name.Equals("backBtn")) {
			facade.SendNotification("showMain");
			Hide();
		}
		if (ui.name.Equals("rate")) {
			facade.SendNotification("showRate", gameObject);
		}
	}
}
