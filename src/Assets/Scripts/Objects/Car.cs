/*
 * Runs a shared pool of NPC cars. Each car moves forward along z on every update and looks for
 * another car ahead of it at the same x. If one is close, it slides sideways to a neighbouring
 * lane. SetActiveRecursively adds each activated car to the static activeCars list, and
 * CheckDodge, HitTestWithActiveCars and UpdateActiveCars all work on that list. The rotation and
 * height of each transform name are cached the first time that name is seen, so objects that are
 * reused get those values back.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public abstract class Car : DeObject
{
    /// <summary>
    /// Sideways step applied once per frame while turning, not scaled by deltaTime. Going from x
    /// 2.0 to a lane at x 1.0 takes about 10 frames.
    /// </summary>
    protected static readonly Vector3 alarmSpeed = new Vector3(0.1f, 0, 0);
    /// <summary>
    /// Keyed by transform name and filled only by the first car with that name. Later cars with the
    /// same name reuse the cached values.
    /// </summary>
    protected static readonly Dictionary<string, Vector3> originRotation = new Dictionary<string, Vector3>();
    protected static readonly Dictionary<string, float> originPosY = new Dictionary<string, float>();
    /// <summary>
    /// Holds every car activated through SetActiveRecursively. Dispose does not remove a car; only
    /// UpdateActiveCars and ClearActiveCars do.
    /// </summary>
    protected static readonly List<Car> activeCars = new List<Car>();

    protected const byte ST_NORMAL = 0;
    protected const byte ST_TURN_LEFT = 1;
    protected const byte ST_TURN_RIGHT = 2;
    protected int turnIdx;
    protected TURN_DIR dir;
    protected byte _state;
    protected byte _preState;
    protected Vector3 CurPos;
    public bool IsCollider;
    public BoxCollider collider;
    public float Speed;
    public int Type;
    public enum TURN_DIR
    {
        NORMAL, LEFT, RIGHT
    }
    public Car(int type, Transform trans)
        :
        base(trans)
    {
        if (!originRotation.ContainsKey(trans.name))
        {
            originRotation.Add(trans.name, trans.eulerAngles);
        }
        if (!originPosY.ContainsKey(trans.name))
        {
            originPosY.Add(trans.name, trans.position.y);
        }

        Type = type;
        IsCollider = false;
        collider = trans.GetComponent<BoxCollider>();
        // While _state is still its default 0, this assignment returns early in the setter, so no
        // speed is picked here. Update then picks one because Speed is still 0.
        state = ST_NORMAL;
        SetActiveRecursively(true, true);
        SetY(originPosY[trans.name], false);

    }

    protected void Turn(TURN_DIR dir)
    {
        if (this.dir == dir)
        {
            return;
        }
        this.dir = dir;
        // Left and right tilt 5 degrees away from the cached rotation. Type 5 tilts around y and
        // other types around z. For example, origin (0,180,0) on a non-5 car turning LEFT eases to
        // (0,180,-5) over 0.5.
        if (dir == TURN_DIR.NORMAL)
        {
            transform.eulerAnglesTo(0.3f, originRotation[transform.name], false);
        }
        else
        {
            Vector3 vec;
            if (dir == TURN_DIR.LEFT)
            {
                vec = originRotation[transform.name];
                if (Type == 5)
                {
                    vec.y -= 5;
                }
                else
                {
                    vec.z -= 5;
                }
                transform.eulerAnglesTo(0.5f, vec, false);
            }
            else
            {
                vec = originRotation[transform.name];
                if (Type == 5)
                {
                    vec.y += 5;
                }
                else
                {
                    vec.z += 5;
                }
                transform.eulerAnglesTo(0.5f, vec, false);
            }
        }
    }

    public virtual byte state
    {
        get
        {
            return _state;
        }
        set
        {
            if (_state == value)
            {
                return;
            }
            // Remembers the state being left, so that Update can return to it once the lane change
            // ends.
            _preState = _state;
            switch (value)
            {
                case ST_TURN_LEFT:
                    Turn(TURN_DIR.LEFT);
                    break;
                case ST_TURN_RIGHT:
                    Turn(TURN_DIR.RIGHT);
                    break;
                default:
                    // Any non-turn state draws a fresh random speed and straightens the car back
                    // to its cached rotation.
                    Speed = UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]);
                    Turn(TURN_DIR.NORMAL);
                    break;

            }
            _state = value;
        }
    }

    protected virtual void Update()
    {
        // A car that has been hit is left to physics and no longer moves by script.
        if (!active || IsCollider)
        {
            return;
        }
        Speed = Speed <= 0 ? UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]) : Speed;
        Transform my = Game.mycar_transform;
        float[] posXs = Global.RANDOM_OBJ_POSX;
        CurPos = transform.position;
        CurPos.z += Speed * Time.deltaTime;
        switch (_state)
        {
            case ST_TURN_LEFT:
                
                // Slows by 2% per frame while changing lane, so after 10 frames about 82% of the
                // speed is left.
                Speed *= 0.98f;
                CurPos -= alarmSpeed;
                if (CurPos.x <= posXs[turnIdx])
                {
                    CurPos = new Vector3(posXs[turnIdx], CurPos.y, CurPos.z);
                    // Snaps exactly onto the target lane x. When the turn started from ST_NORMAL,
                    // this restores ST_NORMAL, which draws a new speed and straightens the car.
                    state = _preState;
                }
                break;
            case ST_TURN_RIGHT:
                Speed *= 0.98f;
                CurPos += alarmSpeed;
                if (CurPos.x >= posXs[turnIdx])
                {
                    CurPos = new Vector3(posXs[turnIdx], CurPos.y, CurPos.z);
                    state = _preState;
                }
                break;
            default:
                //直移到中轴线后，判断是否有阻碍物，根据左右位置距离决定判断
                CheckDodge();
                break;
        }

        transform.position = CurPos;
    }

    //检查前方是否有阻挡
    protected bool CheckDodge()
    {
        // Returns true after starting a turn for the first close car in the same lane. Cars that
        // are turning are ignored, both as blockers and as targets for this check.
        float myPosX = GetX(false), dis;
        foreach (var car in activeCars)
        {
            if (car == this || car.state != ST_NORMAL)
            {
                continue;
            }
            dis = car.GetX(false) - myPosX;
            // Only cars at exactly the same x count as sharing this car's lane.
            if (dis == 0)
            {
                dis = car.GetZ(false) - GetZ(false);
                // Only a car ahead, with a positive z gap no larger than NPC_CAR_ALARM_DIS,
                // triggers a turn.
                if (dis <= Global.NPC_CAR_ALARM_DIS && dis > 0)
                {
                    // A car right of lane 1 (larger x) moves left into it, and a car left of lane
                    // 1 moves right into it. A car already in lane 1 picks lane 0 or lane 2 at
                    // random.
                    dis = myPosX - Global.RANDOM_OBJ_POSX[1];
                    if (dis > 0)
                    {
                        turnIdx = 1;
                        state = ST_TURN_LEFT;
                    }
                    else if (dis < 0)
                    {
                        turnIdx = 1;
                        state = ST_TURN_RIGHT;
                    }
                    else
                    {
                        if (UnityEngine.Random.Range(0, 1.0f) < 0.5f)
                        {
                            turnIdx = 0;
                            state = ST_TURN_LEFT;
                        }
                        else
                        {
                            turnIdx = 2;
                            state = ST_TURN_RIGHT;
                        }
                    }
                    return true;
                }
            }
        }
        return false;
    }

    public override void Dispose()
    {
        if (transform != null)
        {
            // Deactivates the car and disables its collider, but the car stays in activeCars. The
            // caller removes it.
            SetActiveRecursively(false, true);
            IsCollider = false;
            Rigidbody rigid = transform.GetComponent<Rigidbody>();
            if (rigid != null)
            {
                UnityEngine.Object.Destroy(rigid);
            }
            transform = null;
        }
    }

    public override void SetActiveRecursively(bool value, bool recursively=true)
    {
        base.SetActiveRecursively(value, true);
        // Every activation and deactivation resets the car to its cached first-seen rotation,
        // which undoes any tilt from a turn.
        transform.eulerAngles = originRotation[transform.name];
        transform.GetComponent<BoxCollider>().enabled = value;

        if (value && !activeCars.Contains(this))
        {
            activeCars.Add(this);
        }
    }
#region static 

    public static bool HitTestWithActiveCars(BoxCollider collider)
    {
        float dis;
        foreach (var car in activeCars)
        {
            // Only the first intersecting car is treated as hit.
            Bounds myBounds = car.collider.bounds;
            if (myBounds.Intersects(collider.bounds))
            {
                //如果是卡车就特使操作，限制长度 -4.8 ~ 6
                if(car.Type == 5)
                {
                    dis = car.GetZ(false) - collider.transform.position.z;
                    // For Type 5, a hit counts only when the car's z minus the collider's z lies
                    // in [-4.8, 6] and it is not in a PoliceCar chase or overtake state. For
                    // example, a gap of 5 counts and a gap of 7 is skipped.
                    if (dis > 6f || dis < -4.8f || car.state == PoliceCar.ST_CHASE || car.state == PoliceCar.ST_OVERTAKE)
                    {
                        continue;
                    }
                }
                car.IsCollider = true;
                car.Speed = 0;
                // One hit gives every active car a Rigidbody, not only the car that was struck.
                AddRigidOnActiveCars();
                return true;
            }
        }
        return false;
    }
    public static void AddRigidOnActiveCars()
    {
        foreach (var car in activeCars)
        {
            AddRigidOnCar(car);
        }
    }
    public static Rigidbody AddRigidOnCar(Car car)
    {

        if (car == null)
        {
            return null;
        }
        // Reuses an existing Rigidbody, so calling this again only refreshes mass and drag. Both
        // values come from tables indexed by Type.
        Rigidbody rigid = car.transform.GetComponent<Rigidbody>();
        if (rigid == null)
        {
            rigid = car.transform.gameObject.AddComponent<Rigidbody>();
        }
        rigid.mass = Global.NPC_CAR_MASS[car.Type];
        rigid.drag = Global.NPC_CAR_DRAG[car.Type];

        return rigid;
    }
    public static void UpdateActiveCars(float outSign)
    {
        // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
        for (int i = activeCars.Count - 1; i >= 0; i--)
        {
            Car car = activeCars[i];
            // A car whose z has dropped to outSign or below is disposed and removed. Every other
            // car is advanced one step.
            if (car.transform.position.z <= outSign)
            {
                car.Dispose();
                activeCars.RemoveAt(i);
            }
            else
            {
                car.Update();
            }
        }
    }

    public static void ClearActiveCars()
    {
        foreach (var car in activeCars)
        {
            car.Dispose();
        }
        // The list is cleared after the loop because entries cannot be removed while foreach is
        // running over it.
        activeCars.Clear();
    }

#endregion
}
