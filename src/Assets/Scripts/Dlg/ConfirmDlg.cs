/*
 * Base for a confirm or cancel popup that slides in from above and blocks the buttons of the
 * object it was opened over. Show(parent) disables every BoxCollider under that object.
 * RemoveSelf, which runs when Hide's slide-out tween completes, enables them again and forgets the
 * object. Subclasses override OnConfirm, and cancel only hides.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

public class ConfirmDlg : BasePopupUI {
    private GameObject parent;
    public ConfirmDlg() {
    }
    public virtual void Show(GameObject parent) {
        base.Show();
        this.parent = parent;
        SetParentBtnEnabled(false);
        // Starts 1200 units up and eases down to 0 in 0.3 seconds, keeping z at -1 in both
        // positions.
        transform.localPosition = new Vector3(0, 1200, -1);
        Go.to(transform, 0.3f, new GoTweenConfig().localPosition(new Vector3(0, 0, -1)).setEaseType(GoEaseType.BackOut));
    }
    public override void Hide() {
        Go.to(transform, 0.2f, new GoTweenConfig().localPosition(new Vector3(0, 1200, -1)).onComplete((c => { RemoveSelf(); })));
    }

    /// <summary>
    /// confirmBtn and cancelBtn choose the handler; any other name only plays the click sound.
    /// </summary>
    public virtual void OnBtnClick() {
        Facade.Instance.SendNotification("playSound", "click");
        string uid = UICamera.lastHit.collider.gameObject.name;
        switch (uid) {
            case "confirmBtn":
                OnConfirm();
                break;
            case "cancelBtn":
                OnCancel();
                break;
        }
    }
    private void SetParentBtnEnabled(bool value) {
        if (parent == null) { return; }
        BoxCollider[] btns = parent.GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider btn  in btns) {
            btn.enabled = value;
        }
    }
    public override void RemoveSelf() {
        base.RemoveSelf();
        SetParentBtnEnabled(true);
        parent = null;
    }

    protected virtual void OnConfirm() {

    }
    protected virtual void OnCancel() {
        Hide();
    }
}
