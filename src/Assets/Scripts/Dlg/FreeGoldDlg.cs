/*
 * Popup showing a gold amount: Show(gold) finds the coinNum label once, writes the amount and
 * shows. A click on yesBtn removes the popup with no tween.
 */
using System;
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Interfaces;
using IceEngine.Utils;

public class FreeGoldDlg : BasePopupUI {
    private UILabel coinNum;
	public FreeGoldDlg() {
	}
	public void Show(int gold) {
        if (coinNum == null) {
            coinNum = transform.FindChild("coinNum").GetComponent<UILabel>();
        }
        coinNum.text = gold.ToString();
        base.Show();
	}

    public void OnClick() {
        if (UICamera.lastHit.transform.name.Equals("yesBtn")) {
            RemoveSelf();
        }
    }
}
