/*
 * Base for screens and dialogs: Show and Hide both go through selfEnabled, and Hide calls
 * RemoveSelf, so an override of RemoveSelf runs on either path.
 */
using UnityEngine;

public abstract class BaseUI : MonoBehaviour {
    protected BaseUI() {
        
    }

    public virtual void Show() {
        selfEnabled = true;
    }

    public virtual void Hide() {
        RemoveSelf();
    }

    public virtual void RemoveSelf() {
        selfEnabled = false;
    }

    protected virtual bool selfEnabled {
        get {
            return gameObject.active && enabled;
        }
        // Switches the whole object tree and the component's enabled flag together, so a
        // subclass's Update runs only while it is shown.
        set {
            gameObject.SetActiveRecursively(value);
            if (enabled != value) {
                enabled = value;
            }
        }
    }
}
