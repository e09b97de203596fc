// Stand-in for the NGUI plug-in: own code written from the game's calls, not NGUI's.
// Widgets hold their values; nothing is drawn. The host delivers touches (UICamera) and widget messages.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
    public float alpha = 1f;
    public void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
    public string text = string.Empty;
}

public class UISprite : UIWidget { }

/// <summary>eventReceiver and functionName: the message that a change sends in the scene.</summary>
public class UISlider : MonoBehaviour
{
    public float sliderValue;
    public GameObject eventReceiver;
    public string functionName = "OnSliderChange";
}

public class UICheckbox : MonoBehaviour
{
    public bool isChecked;
    public GameObject eventReceiver;
    public string functionName = "OnActivate";
}

public class UIInput : MonoBehaviour
{
    public string text = string.Empty;
    public GameObject eventReceiver;
    public string functionName = "OnSubmit";
}

public class UIButton : MonoBehaviour { }

public class BetterList<T>
{
    public T[] buffer;
    public int size;
}

public class UIPanel : MonoBehaviour
{
    public Vector4 clipRange;

    /// <summary>The active widgets under this panel.</summary>
    public BetterList<UIWidget> widgets
    {
        get
        {
            UIWidget[] found = GetComponentsInChildren<UIWidget>();
            return new BetterList<UIWidget> { buffer = found, size = found.Length };
        }
    }
}

/// <summary>What the host sets when it delivers a touch: the collider hit and the camera that saw it.</summary>
public class UICamera : MonoBehaviour
{
    public static RaycastHit lastHit;
    public static Camera currentCamera;
}

public class UISpriteAnimation : MonoBehaviour
{
    public List<string> frames = new List<string>();
    /// <summary>The frame shown.</summary>
    public int frame { get; private set; }

    public void RebuildSpriteList() { frame = 0; }
    public void gotoAndStop(int index) { frame = index; }
}
