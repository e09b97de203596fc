/*
 * Popup that starts an asynchronous level load and shows its progress. Awake disables the
 * component so Update, which reads AsyncUtil.async, runs only after Load has started; a progress
 * of 0.456 shows as 45.
 */
using UnityEngine;

public class Loading : BasePopupUI {
    private const string MAX_PROGRESS = "100";
    private UILabel num;
    public Loading() { }

    void Awake() {
        enabled = false;
    }

    public void Load(string level) {
        Show();
        IceEngine.Core.IceEngineCore.InitBehaviour(this);
        num = transform.FindChild("Num").GetComponent<UILabel>();
        enabled = true;
        IceEngine.Utils.AsyncUtil.AsyncLoadLevel(level);
    }
    void Update() {
        num.text = string.Format("{0}", (int)(IceEngine.Utils.AsyncUtil.async.progress * 100));
    }
}
