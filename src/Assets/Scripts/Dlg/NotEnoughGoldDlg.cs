/*
 * Confirmation dialog whose confirm only closes it. Show copies ShortGold from the parent's
 * SelectCarDlg into the "shortGold" label, which requires that the parent carries that component.
 */
using UnityEngine;

public class NotEnoughGoldDlg : ConfirmDlg {
	protected override void OnConfirm () {
		Hide();
	}

	public override void Show (GameObject parent)
	{
		base.Show (parent);
		
		Transform goldTrans = transform.Find("shortGold");
		if(goldTrans != null) {
			UILabel label = goldTrans.GetComponent<UILabel>();
			SelectCarDlg dlg = parent.GetComponent<SelectCarDlg>();
			label.text = dlg.ShortGold.ToString();
		}
	}
}
