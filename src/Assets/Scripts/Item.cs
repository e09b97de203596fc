/*
 * Wraps a pooled item GameObject. Init fills one pool per item type under key 300 plus the type,
 * and CreateInstance takes an object from that pool and places it. Update spins the item each
 * frame; while the magnet is on and a target is set, it also pulls the item toward that target and
 * collects it. Deactivating with false hands the object back to its pool, which is how collection,
 * Dispose and GameScene.ClearRoadItem all recycle it. Init must run before CreateInstance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Interfaces;
using IceEngine.Utils;


/// <summary>
/// 道具管理
/// </summary>
public class Item : DeObject
{
    
    /// <summary>
    /// First position seen for each type, with Vector3.zero meaning none recorded yet. Spawns keep
    /// its y, and ClearRoadItem moves objects back to it.
    /// </summary>
    static Vector3[] InitPositions = new Vector3[Global.ITEM_NAME.Length];
    public Vector3 ItemInitPosition { get { return InitPositions[Type]; } }

    public const int ITEM_STATE_IDLE   = 0;
    public const int ITEM_STATE_MOVING = 1;

    public int Type;                                        //道具类型
    private float item_rotate_angle = 0f;                   //道具旋转角度
    private const float rotate_speed = 3f;                  //道具旋转速度

    private bool _isMoving = false; 
    public bool isMoving { get { return _isMoving; } }
      
    private Transform _moveTarget = null;                   //道具移动的目标
    private const float moving_speed = 90f;                 //道具移动的速度

    private BoxCollider collider;

    private Item(int type, Vector3 pos,Transform trans):base(trans)
    {
        Type = type;
        _isMoving = false;
        _moveTarget = null;
        if (InitPositions[type]==Vector3.zero)
        {
            InitPositions[type]=trans.position;
        }
        // Only x and z come from the caller, so items keep their prefab height.
        transform.position = new Vector3(pos.x, InitPositions[type].y,pos.z);

        SetActiveRecursively(true, true);
        collider = transform.GetComponent<BoxCollider>();
    }

    #region 碰撞处理
    public bool HitTest(Bounds bounds)
    {
        return collider.bounds.Intersects(bounds);
    }
    #endregion
    #region 状态处理
    public override void SetActiveRecursively(bool value, bool recursively = true)
    {
        base.SetActiveRecursively(value, recursively);
        if (!value)
        {
            // Each deactivation returns the object to its type's pool under key 300 plus Type.
            SafeObjPool<GameObject>.Add(300 + Type, transform.gameObject);
        }
    }
    #endregion
    public void MoveTo(Transform target)
    {
        if (transform == null)
        {
            return;
        }
        _moveTarget = target;
        _isMoving = true;

    }


    public void Update()
    {
        if (transform == null)
        {
            return;
        }
        // MoveTo alone has no visible effect; the pull only runs while Global.isShowMagnet is set.
        if (Global.isShowMagnet && _moveTarget != null)
        {
            Vector3 ourPos = _moveTarget.position;
            // Within 6 units of the target in z, the item counts as collected: it adds 5 gold,
            // deactivates and removes itself from GameScene's list, which is why GameScene ticks
            // that list backward.
            if (Mathf.Abs(ourPos.z - transform.position.z) < 6)
            {
                Facade.Instance.SendNotification("playSound", "eat_coins");
                _moveTarget = null;
                LocalDB.gold += 5;
                Effects.Show(Effects.E_COIN, transform.position, new object[] { 5 });
                SetActiveRecursively(false, true);
                GameScene.Instance.list_items.Remove(this);
                return;
            }
            else
            {
                // Aims 5 units ahead of the target and moves at 90 units per second.
                ourPos.z += 5f;
                transform.position = Vector3.MoveTowards(transform.position, ourPos, Time.deltaTime * moving_speed);
            }
        }
        // The spin is 3 degrees per call, so its speed depends on frame rate; the angle drops to 0
        // once it passes 360.
        item_rotate_angle += rotate_speed;
        if (item_rotate_angle > 360f)
            item_rotate_angle = 0f;
        transform.eulerAngles = new Vector3(0f, item_rotate_angle, 0f);

    }
    public void RemoveItemCollider()
    {
        if (transform != null)
        {
            BoxCollider coll = transform.GetComponent<BoxCollider>();
            if (coll)
            {
                UnityEngine.Object.Destroy(coll);
            }
        }
    }
    public override void Dispose(){
        if (transform){
            SetActiveRecursively(false, true);
            transform = null;
        }
    }
    #region 静态方法
    /// <summary>
    /// Preloads P_SIZE_ITEM[i] inactive copies of each prefab named in ITEM_NAME.
    /// </summary>
    public static void Init()
    {
        string[] item_name = Global.ITEM_NAME;
        for (int i = 0; i < item_name.Length; i++)
        {
            int type = 300 + i;
            int count = Global.P_SIZE_ITEM[i];

            SafeObjPool<GameObject>.Init(type, count, true);

            for (int j = 0; j < count; j++)
            {
                GameObject itemObj = GameScene.LoadGameObject(item_name[i]);
                itemObj.SetActiveRecursively(false);
                SafeObjPool<GameObject>.Add(type, itemObj);
            }
        }
    }
    public static Item CreateInstance(int type, Vector3 pos)
    {
        // Returns null when the type's pool is empty.
        GameObject go = SafeObjPool<GameObject>.Get(300 + type);
        if (go == null)
        {
            return null;
        }
        return new Item(type, pos,go.transform);
    }
    #endregion
}
