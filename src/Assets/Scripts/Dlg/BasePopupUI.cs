/*
 * Adds to BaseUI the handling of a popup's parent object and a shared Background object under that
 * parent. Show turns the parent on, and the background too when enabledBackground is set.
 * RemoveSelf turns both off after the base has hidden the popup.
 */
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Interfaces;

public abstract class BasePopupUI : BaseUI {
    public bool enabledBackground = true;
    /// <summary>
    /// Static, so it holds the root UIPanel found by the first popup shown. isPopupShow returns
    /// false until then, and afterwards returns true while that panel has any widgets.
    /// </summary>
    private static UIPanel root;

    protected BasePopupUI() { }

    /// <summary>
    /// Also static: the Background is looked up once, under the parent of whichever popup asks
    /// first, and all popups share it afterwards.
    /// </summary>
    private static GameObject _back = null;
    public override void Show() {
        if (root == null) {
            root = base.transform.root.GetComponent<UIPanel>();
        }
        parentEnabled = true;
        base.Show();
    }

    public override void RemoveSelf() {
        base.RemoveSelf();
        parentEnabled = false;
    }

    protected bool parentEnabled {
        get {
            return base.transform.parent.gameObject.active;
        }
        set {
            GameObject parent = base.transform.parent.gameObject;
            parent.active = value;
            background.active = value && enabledBackground;
        }
    }
    protected GameObject background {
        get {
            if (_back == null) {
                _back = base.transform.parent.Find("Background").gameObject;
            }
            return _back;
        }
    }

    public static bool isPopupShow() {
        if (root == null) { return false; }
        return root.widgets.size > 0;
    }
}
