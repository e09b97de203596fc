/*
 * Drags an NGUI panel's content along one axis with the mouse, then lets it coast and spring back.
 * A press counts only when a ray from the main camera hits the BoxCollider's bounds. While the
 * button is held, Update keeps the content at a fixed offset from the pointer. On release the drag
 * speed starts a Go tween on S_X or S_Y. When that tween ends, a second tween pulls the content
 * back to scrollContentStart or scrollContentEnd if it has passed either. Start must first find
 * the IItemLayer on ScrollContent, whose item size and active item count set those limits.
 */
using UnityEngine;


[RequireComponent(typeof(UIPanel))]
[RequireComponent(typeof(BoxCollider))]
[ExecuteInEditMode()]
[AddComponentMenu("IceEngine/UI/NGUI/IceScrollPanel")]
public class IceScrollPanel : IceBehaviour {

    /// <summary>
    /// Upper bound, in seconds, of the coasting tween's duration; the same value also caps the
    /// factor that scales the coasting distance.
    /// </summary>
    private const float MAX_SCROLL_TIME = 0.6f;
    /// <summary>
    /// Duration, in seconds, of the tween that pulls overscrolled content back to a limit.
    /// </summary>
    private const float ROLL_BACK_TIME = 0.5f;

    public enum SCROLL_STYLE
    {
        HORIZONTAL,
        VERTICAL,
        BOTH,
    }
    /// <summary>
    /// Only HORIZONTAL has its own branch in Update; VERTICAL and BOTH both fall into the default
    /// branch and scroll on Y.
    /// </summary>
    public SCROLL_STYLE ScrollType = SCROLL_STYLE.VERTICAL;
    private int showCount = 1;          // 显示的item的个数,根据横竖版滚动决定ScrollType == SCROLL_STYLE.HORIZONTAL ? clipsize.x : clipsize.y

    private bool mouseDown;             // 鼠标是否按下
    private BoxCollider bc;
    private Vector3 mousePosition;      // 当前鼠标点
    private Vector3 mouseDownPosition;  // 鼠标按下的点
    private float mouseDownTime;        // 鼠标按下的时间点
    private Vector3 contentOffset;      // 开始拖动时的初始点与当前content对象的位置点差
    private Vector2 scrollContentStart; // 要滚动对象的最左开始点(保持不变)
    private Vector2 scrollContentEnd;   // 要滚动对象的最右结束点(想要突破第一行个数显示item不能以这个为准)
    private IItemLayer layer;
    private Vector2 clipsize;

    #region export params
    [HideInInspector]
    public Transform ScrollContent;

    [HideInInspector]
    public bool mouseEnabled = false;

    [HideInInspector]
    public bool autoScroll = false;

    [HideInInspector]
    public float mouseMomentum = 3f;        // 鼠标拖动惯性：为较大的数

    [HideInInspector]
    public float scrollSpeed = 3.0f;

    public enum DebugInfo
    {
        None,               // Do not display any debug information
        Gizmos,             // Draw debug information in OnDrawGizmos instead of OnRenderObject (useful in games)
    }

    [HideInInspector] [SerializeField]
	private DebugInfo mDebugInfo   = DebugInfo.Gizmos;
    public DebugInfo debugInfo
    {
        get
        {
            return mDebugInfo;
        }
        set
        {
            if (mDebugInfo != value)
            {
                mDebugInfo = value;
            }
        }
    }
    #endregion

    /// <summary>
    /// Reads the panel's clip size, then takes the first MonoBehaviour on ScrollContent that
    /// implements IItemLayer; the content's position at this moment becomes the fixed start limit.
    /// If ScrollContent is unset or has no IItemLayer, an error is logged and layer stays unset.
    /// </summary>
    void Start() {
		bc = GetComponent<BoxCollider> ();
        Vector4 cr = GetComponent<UIPanel>().clipRange;
        // clipRange z and w hold the clip area's width and height.
        clipsize = new Vector2(cr.z, cr.w);

        if (ScrollContent == null)
        {
            Debug.LogError("You mast first set the scroll content object!");
        }
        else
        {
            MonoBehaviour[] mbs = ScrollContent.GetComponents<MonoBehaviour>();
            bool err = true;
            foreach (MonoBehaviour mb in mbs)
            {
                if (mb is IItemLayer)
                {
                    layer = mb as IItemLayer;
                    scrollContentStart = new Vector2(ScrollContent.position.x, ScrollContent.position.y);
                    err = false;

                    break;
                }
            }
            if (err)
            {
                Debug.LogError("The scroll content object must add the component that implements the interface IItemLayer !");
            }
            else{
                // Counts how many items fit in half the clip length, truncated: a vertical clip of
                // 400 with items 100 high gives 200 / 100 = 2.
                showCount = (int)(ScrollType == SCROLL_STYLE.HORIZONTAL ? clipsize.x * 0.5f / layer.ItemSize.x : clipsize.y * 0.5f / layer.ItemSize.y);
            }
        }
    }

    /// <summary>
    /// Runs each frame: a press inside the collider starts a drag, each held frame repositions the
    /// content, and the release frame launches the coasting tween.
    /// </summary>
    void Update() {
        if (mouseEnabled) {
            mousePosition = Input.mousePosition;
            mousePosition.z = 100;
            // The follow step runs before the release test, so on the release frame the content is
            // first moved to the release point and the tween starts from there.
            if (mouseDown) {
                switch(ScrollType){
                    case SCROLL_STYLE.HORIZONTAL: S_X = mousePosition.x + contentOffset.x;break;
                    default: S_Y = mousePosition.y + contentOffset.y;break;
                }
                if (Input.GetMouseButtonUp(0)) {
                    mouseDown = false;
                    float _val = 0f;
                    float _s = 0f;
                    float _rb = 0f;
                    // Release speed is pixels per second since the press. Its size is scaled by
                    // 0.001, squared and capped at MAX_SCROLL_TIME to give _s, which serves as
                    // both the tween duration and a distance factor. Example: 300 px in 0.5 s
                    // gives 600, so _s = 0.6² = 0.36 and the target = position + 3 × 600 × 0.36 =
                    // position + 648; at 1000 px/s _s would be 1.0 and is capped to 0.6.
                    switch(ScrollType){
                        case SCROLL_STYLE.HORIZONTAL:
                        //  鼠标滑动速度 
                        _val = (mousePosition.x - mouseDownPosition.x) / (Time.time - mouseDownTime);
                        //  绝对值
                        _s = _val < 0 ? -_val : _val;
                        _s = _s * 0.001f;   // * 0.001f 不至于太大
                        _s *= _s;           // * 曲线变化
                        _s = _s > MAX_SCROLL_TIME ? MAX_SCROLL_TIME : _s;

                        // 按下滑动计算(后期加快滚动)
                        _rb = mouseMomentum * _val * _s + ScrollContent.position.x;

                        // 执行惯性动画
                        Go.to(this, _s, new GoTweenConfig()
                            .floatProp("S_X", _rb)
                            .onComplete((c) => {
                            // 判断如果有拖动过界，需要执行拖回弹性动画
                            Vector3 scp = ScrollContent.position;
                            // Content left below the start limit or above the end limit is pulled
                            // back; positions in between stay where the coast left them.
                            if (scp.x < scrollContentStart.x){
                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentStart.x));
                            }
                            else if (scp.x > scrollContentEnd.x){
                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_X", scrollContentEnd.x));
                            }
                        }));
                        break;

                        // VERTICAL and BOTH take this branch, which repeats the horizontal
                        // computation on Y.
                        default:
                        //  鼠标滑动速度 
                        _val = (mousePosition.y - mouseDownPosition.y) / (Time.time - mouseDownTime);
                        //  绝对值
                        _s = _val < 0 ? -_val : _val;
                        _s = _s * 0.001f;   // * 0.001f 不至于太大
                        _s *= _s;           // * 曲线变化
                        _s = _s > MAX_SCROLL_TIME ? MAX_SCROLL_TIME : _s;

                        // 按下滑动计算(后期加快滚动)
                        _rb = mouseMomentum * _val * _s + ScrollContent.position.y;

                        // 执行惯性动画
                        Go.to(this, _s, new GoTweenConfig()
                            .floatProp("S_Y", _rb)
                            .onComplete((c) => {
                            // 判断如果有拖动过界，需要执行拖回弹性动画
                            Vector3 scp = ScrollContent.position;
                            if (scp.y < scrollContentStart.y){
                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentStart.y));
                            }
                            else if (scp.y > scrollContentEnd.y){
                                Go.to(this, ROLL_BACK_TIME, new GoTweenConfig().floatProp("S_Y", scrollContentEnd.y));
                            }
                        }));
                        break;
                    }
                }
            }
            else if (Input.GetMouseButtonDown(0)) {
                // IntersectRay tests the collider's axis-aligned world bounds, so a press anywhere
                // inside that box starts a drag.
                if (bc.bounds.IntersectRay(Camera.main.ScreenPointToRay(mousePosition))) {
                    mouseDown = true;
                    mouseDownPosition = mousePosition;

                    // Stores content position minus pointer so the held-frame step can add the
                    // pointer back and keep the content at the same distance from it.
                    contentOffset = ScrollContent.position - mouseDownPosition;

                    mouseDownTime = Time.time;

                    // 计算滚动content的结束点(到达后需要回弹)
                    int offshow = layer.ActiveItems.Count - showCount;
                    // The end limit is recomputed on every press from the current active item
                    // count, so items added or removed between drags are picked up. Example: 10
                    // active items, showCount 2 and ItemSize (100, 100) give offshow 8 and end =
                    // start + (1600, 1600). With showCount or fewer items both limits coincide,
                    // and any drag springs back to the start.
                    if (offshow > 0)
                    {
                        scrollContentEnd = scrollContentStart + layer.ItemSize * offshow * 2;
                    }
                    else
                    {
                        scrollContentEnd = scrollContentStart;
                    }
                }
            }
        }
    }

    /// <summary>
    /// The Go tweens set these through the property names "S_X" and "S_Y", so renaming them breaks
    /// coasting and spring-back. Only that one axis of ScrollContent's world position changes, and
    /// a NaN value is written as 0.
    /// </summary>
    public float S_X{
        get { return ScrollContent.position.x;}
        set{
            Vector3 p = ScrollContent.position;
            p.x = float.IsNaN(value) ? 0 : value;
            ScrollContent.position = p;
        }
    }

    /// <summary>
    /// Y counterpart of S_X, driven by the vertical branch.
    /// </summary>
    public float S_Y{
        get{ return ScrollContent.position.y;}
        set{
            Vector3 p = ScrollContent.position;
            p.y = float.IsNaN(value) ? 0 : value;
            ScrollContent.position = p;
        }
    }
}
