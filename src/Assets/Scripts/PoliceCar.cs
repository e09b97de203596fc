/*
 * A car that chases the player through a state machine kept in _state. In the normal state it
 * drives like other cars until it falls more than 10 behind the player, then it chases, holding 14
 * to 20 units behind. After more than 4 seconds close behind, it tries to overtake if the player
 * is below 60% of max speed; otherwise it gives up and drives on at NPC speed. Overtaking swerves
 * around the player, and once the car is ahead by more than 14 and lined up in x it switches to
 * the overhead state. Active spawns the car ahead of the player at most once per 10 seconds after
 * Dispose.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Interfaces;
using IceEngine.Patterns;

/// <summary>
/// 压速车
/// </summary>
public class PoliceCar : Car
{
    public const byte ST_CHASE = 3;
    public const byte ST_OVERTAKE = 4;
    public const byte ST_OVERHEAD = 5;
    public const byte ST_GIVEUP = 6;

    #region 构造函数
    /// <summary>
    /// Uses car type 5 and starts inactive, so the car only appears through Active.
    /// </summary>
    public PoliceCar(Transform trans):base(5,trans)
    {
        SetActiveRecursively(false, true);
    }

    #endregion

    #region 私有变量
    /// <summary>
    /// In the chase state the car tries to stay between 14 and 20 units behind the player; 14 also
    /// bounds the pass while overtaking.
    /// </summary>
    private const float CHASE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR   = 14.0f;   // 追击时最小距离  14 
    private const float CHASE_MAX_DISTANCE_BETWEEN_MOTO_POLICECAR   = 20.0f;   // 追击时最大距离  20

    /// <summary>
    /// While overtaking from behind, an x gap under this makes the car step sideways away from the
    /// player.
    /// </summary>
    private const float OVERTAKE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR_X = 3.2f;   // 超车追击时最小距离 

    /// <summary>
    /// Speed factor used to pull ahead while overtaking and to set the chase entry speed.
    /// </summary>
    private const float OVERTAKE_SCATOR = 1.1f;                                 // 超车  上调速度为比率

    private const float MOVING_X = 0.05f;                                       // 左右移动的量

    /// <summary>
    /// Seconds spent within 14 units behind the player in the chase state; reset when the
    /// overtake-or-give-up choice is made.
    /// </summary>
    private float _keepChaseTime = 0.0f;

    #endregion

    /// <summary>
    /// Static, so the 10-second cooldown in Active is shared by every PoliceCar.
    /// </summary>
    private static float _lastDeactiveTime = 0;
    public override void SetActiveRecursively(bool value, bool recursively = true)
    {
        base.SetActiveRecursively(value, recursively);
        // Volume follows the saved setting. The siren plays only while the car is active and not
        // muted in settings, and deactivation always silences it.
        AudioSource source = transform.GetComponent<AudioSource>();
        source.volume = LocalDB.soundVolume;
        if (value)
        {
            soundOff = LocalDB.soundOff;
        }
        else
        {
            soundOff = true;
        }
    }
    /// <summary>
    /// true stops and disables the AudioSource; false enables it and restarts playback from the
    /// start.
    /// </summary>
    public bool soundOff
    {
        set
        {
            AudioSource source = transform.GetComponent<AudioSource>();
            if (value)
            {
                source.Stop();
                source.enabled = false;
                
            }
            else
            {
                source.enabled = true;
                if (source.isPlaying)
                {
                    source.Stop();
                }
                source.Play();
            }
        }
    }

    #region 状态处理
    public override byte state
    {
        get
        {
            return base.state;
        }
        set
        {
            // Setting the current state again does nothing, so entry actions run once per change.
            if (_state == value)
            {
                return;
            }
            switch (value)
            {
                // Entering chase unmutes according to settings and sets the speed to 1.1 times the
                // start car speed.
                case ST_CHASE:
                    soundOff = LocalDB.soundOff;
                    Speed = Global.START_CAR_SPEED.z * OVERTAKE_SCATOR;
                    break;
                case ST_OVERTAKE:
                    soundOff = LocalDB.soundOff;
                    // Picks a random side for the first swerve.
                    if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                    {
                        Turn(Car.TURN_DIR.LEFT);
                    }
                    else
                    {
                        Turn(Car.TURN_DIR.RIGHT);
                    }
                    break;
                case ST_OVERHEAD:
                    Turn(Car.TURN_DIR.NORMAL);
                    break;
                // Giving up and any other state draw a new NPC speed and go through the base
                // setter; chase, overtake and overhead only update _state.
                case ST_GIVEUP:
                    Speed = UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]);
                    base.state = value;
                    break;
                default:
                    Speed = UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]);
                    base.state = value;
                    break;
            }
            _state = value;
        }
    }
    #endregion

    protected override void Update()
    {
        // While this car is inactive or crashed, every active car flagged as collided is tweened
        // to speed 0 over 0.5 seconds, then disposed and removed from activeCars. The loop runs
        // backward, and the removal happens in the tween callback.
        if (!active || IsCollider)
        {
            for (int i = activeCars.Count - 1; i >= 0; --i)
            {
                Car item = activeCars[i];

                if (item.IsCollider)
                {
                    Go.to(item, 0.5f, new GoTweenConfig()
                        .floatProp("Speed", 0f, false).onComplete(delegate(AbstractGoTween c)
                        {
                            item.Dispose();
                            Car.activeCars.Remove(item);
                        }));
                }
            }
            return;
        }
        Transform mycar_transform = Game.mycar_transform;
        float curSpeed = Game.moveSpeed.z;
        CurPos = transform.position;
        // Positive distanceZ means this car is ahead of the player; positive distanceX means it is
        // on the player's +x side.
        float distanceZ = GetZ(false) - mycar_transform.position.z;
        float distanceX = GetX(false) - mycar_transform.position.x;

        float minSpeed = 0f;                                                                                 //MOTO最小速度

        const float dodgeX = 0.05f;
        switch (_state)
        {
            #region 追击
            case ST_CHASE:
                {
                    // Once the car is ahead of the player, the chase ends and it returns to normal
                    // driving.
                    if (distanceZ > 0)
                    {
                        this.state = ST_NORMAL;
                    }
                    else
                    {
                        // Speed bands for a player at 120: within 14 behind, the car matches 120;
                        // between 14 and 20 behind, it goes 121.2; farther than 20 behind, it
                        // drops to 60.
                        if (distanceZ > -CHASE_MAX_DISTANCE_BETWEEN_MOTO_POLICECAR)
                        {
                            if (distanceZ > -CHASE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR)
                            {
                                if (_keepChaseTime > 4f)
                                {
                                    _keepChaseTime = 0f;
                                    // The choice is made after more than 4 seconds of holding
                                    // close: overtake a slow player, give up on a fast one.
                                    if (curSpeed < Game.maxSpeed * 0.6f)
                                    {
                                        this.state = ST_OVERTAKE;
                                    }
                                    else
                                    {
                                        this.state = ST_GIVEUP;
                                    }
                                }
                                else
                                {
                                    Speed = curSpeed;
                                    _keepChaseTime += Time.deltaTime;
                                }
                            }
                            else
                            {
                                Speed = curSpeed * 1.01f;
                            }
                        }
                        else
                        {
                            minSpeed = curSpeed * 0.5f;
                            Speed = minSpeed;
                        }
                        // Closes the x gap by 0.1 per frame when the gap exceeds 0.1.
                        if (distanceX > 0.1f)
                        {
                            CurPos.x -= 0.1f;
                        }
                        else if (distanceX < -0.1f)
                        {
                            CurPos.x += 0.1f;
                        }
                        CurPos.z += Speed * Time.deltaTime;
                        transform.position = CurPos;
                    }
                    break;
                }
            #endregion
            #region 超车
            case ST_OVERTAKE:
                // Checks direct overlap with the player's collider before any other move.
                bool haveColl = mycar_transform.collider.bounds.Intersects(this.collider.bounds);
                if (haveColl)
                {
                    if (distanceX < dodgeX)
                    {
                        CurPos.x += dodgeX;
                        Turn(Car.TURN_DIR.RIGHT);
                    }
                    else if (distanceX > dodgeX)
                    {
                        CurPos.x -= dodgeX;
                        Turn(Car.TURN_DIR.LEFT);
                    }
                }
                // When CheckDodge returns true or the car touches the player, the rest of this
                // frame's movement is skipped.
                if (CheckDodge() || haveColl)
                {
                    break;
                }
                else if (distanceZ > 0)
                {
                    // Ahead by more than 14: the car matches the player's speed and steps toward
                    // the player's x by 0.05 per frame, switching to overhead once the x gap is
                    // within about 0.05.
                    if (distanceZ > CHASE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR)
                    {
                        Speed = curSpeed;
                        if (distanceX > dodgeX)
                        {
                            CurPos.x -= dodgeX;
                            Turn(Car.TURN_DIR.LEFT);
                        }
                        else if (distanceX < -0.05f)
                        {
                            CurPos.x += dodgeX;
                            Turn(Car.TURN_DIR.RIGHT);
                        }
                        else
                        {
                            this.state = ST_OVERHEAD;
                        }
                    }
                    else
                    {
                        // Ahead by up to 14: the car drives straight, slowing to 0.75 of the
                        // player's speed if the player is above 90% of max, and otherwise pulling
                        // ahead at 1.1 times.
                        Turn(Car.TURN_DIR.NORMAL);
                        if (curSpeed > Game.maxSpeed * 0.9f)
                        {
                            Speed = curSpeed * 0.75f;
                        }
                        else
                        {
                            Speed = curSpeed * OVERTAKE_SCATOR;
                        }
                    }
                }
                else
                {
                    // Still behind or level: the car matches speed when within 14 behind and steps
                    // away from the player when the x gap is under 3.2 on either side. Otherwise
                    // it straightens and speeds up to 1.1 times to pass.
                    if (distanceZ > -CHASE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR)
                    {
                        Speed = curSpeed;
                    }
                    if (distanceX < OVERTAKE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR_X && distanceX > 0)
                    {
                        Turn(Car.TURN_DIR.RIGHT);
                        CurPos.x += dodgeX;
                    }
                    else if (distanceX > -OVERTAKE_MIN_DISTANCE_BETWEEN_MOTO_POLICECAR_X && distanceX < 0)
                    {
                        Turn(Car.TURN_DIR.LEFT);
                        CurPos.x -= dodgeX;
                    }
                    else
                    {
                        Turn(Car.TURN_DIR.NORMAL);
                        Speed = curSpeed * OVERTAKE_SCATOR;
                    }
                }
                CheckCollision();
                CurPos.z += Speed * Time.deltaTime;
                transform.position = CurPos;
                break;
            #endregion
            #region 超车
            case ST_OVERHEAD:
                if (!CheckDodge())
                {
                    // Runs just under the player's speed, and slightly slower again when more than
                    // 2 apart in x.
                    Speed = curSpeed * 0.98f; //超车撞上的概率有点高
                    if (distanceX > 2.0f || distanceX < -2.0f)
                    {
                        Speed *= 0.99f;
                    }
                    // While the car is ahead or within 10 behind, this switches back to chase, and
                    // chase then drops to normal on its next frame if the car is ahead.
                    if (distanceZ > -10f)
                    {
                        state = ST_CHASE;
                    }
                    CheckCollision();
                    CurPos.z += Speed * Time.deltaTime;
                    transform.position = CurPos;
                }
                break;
            #endregion
            #region 放弃
            case ST_GIVEUP:
                base.Update();
                break;
            #endregion
            default:
                // Falling more than 10 behind the player starts the chase; otherwise the car
                // drives as a normal car.
                if (distanceZ < -10f)
                {
                    if (_state != ST_OVERTAKE)
                    {
                        state = ST_CHASE;
                    }
                }
                else
                {
                    base.Update();
                }
                break;
        }
    }
    /// <summary>
    /// 躲避摩托
    /// </summary>
    private void dodgeMoto() {
        foreach (Car car in activeCars) {
            if (car != this) {
                if (car.collider.bounds.Intersects(this.collider.bounds)) {
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 检查碰撞
    /// </summary>
    private void CheckCollision()
    {
        // Handles only the first other active car whose bounds intersect this one.
        foreach (Car item in activeCars)
        {
            if (item != this)
            {
                if (item.collider.bounds.Intersects(this.collider.bounds))
                {
                    Facade.Instance.SendNotification("playSound", "car-collision");
                    // Both cars are flagged as collided and stopped. The other car becomes
                    // physics-driven through AddRigidOnCar and this one gets its own Rigidbody, so
                    // the next Update takes the crash branch.
                    IsCollider = true;
                    base.Speed = 0.0f;
                    item.IsCollider = true;
                    item.Speed = 0.0f;
                    //车子变成Ragdoll
                    Car.AddRigidOnCar(item);
                    Rigidbody rb = transform.GetComponent<Rigidbody>();
                    if (rb == null)
                    {
                        rb = transform.gameObject.AddComponent<Rigidbody>();
                    }
                    // Applies a push of 12 forward along the car's own z when turned right and 12
                    // backward otherwise, plus a random torque around y.
                    rb.AddRelativeForce(new Vector3(0, 0, (
                            dir == Car.TURN_DIR.RIGHT ?
                            12f : -12f)));
                    rb.AddTorque(new Vector3(0, UnityEngine.Random.Range(0, 360), 0));
                    break;
                }
            }
        }
    }
    /// <summary>
    /// 激活警车
    /// </summary>
    public void Active(){
        // Returns early during the 10-second cooldown after the last Dispose, or when the car is
        // already active.
        if (Time.time - _lastDeactiveTime < 10)
        {
            return;
        }

        if (active){
            return;
        }
        // Sets _state directly so the setter's speed and sound changes do not run.
        _state = ST_NORMAL;
        SetActiveRecursively(true, true);
        Speed = UnityEngine.Random.Range(Global.NPC_CAR_SPEED[0], Global.NPC_CAR_SPEED[1]);
        SetX(Global.RANDOM_OBJ_POSX[UnityEngine.Random.Range(0, Global.RANDOM_OBJ_POSX.Length)],false);
        SetY(originPosY[transform.name],false);
        // The spawn matches NpcCar: a random lane, height from originPosY by name, and a z of 400
        // plus a random NPC_CAR_SPACE gap ahead of the player.
        float nowZ = Game.mycar_transform.position.z + 400f;
        SetZ(nowZ + UnityEngine.Random.Range(Global.NPC_CAR_SPACE[0], Global.NPC_CAR_SPACE[1]),false);
    }

    public override void Dispose(){
        if (transform){
            IsCollider = false;
            _state = ST_NORMAL;
            // Starts the Active cooldown. The crash Rigidbody is removed so the car is not
            // physics-driven when it next appears.
            _lastDeactiveTime = Time.time;
            Rigidbody rb = transform.GetComponent<Rigidbody>();
            if (rb != null)
            {
                UnityEngine.Object.Destroy(rb);
            }
            SetActiveRecursively(false, true);
        }
    }
}
