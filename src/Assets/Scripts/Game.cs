/*
 * Runs the player's motorbike game: Update is a per-frame state machine that moves the car and the
 * trailing camera, reads touch buttons or tilt for steering and throttle, and checks hits against
 * items and traffic. Every state change goes through the state setter, which resets speed and the
 * pause flag before storing the new value. FirstStart must run once to capture the camera, UI,
 * scene and shaders; it then calls InitGame, which loads the car model and starts the countdown.
 * RestartGame clears the scene and runs InitGame again. Most fields are static and shared with
 * other scripts through Global and LocalDB.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;
using IceDelegates;

public class Game : MonoBehaviour {
	/// <summary>
	/// Values held in _curState through the state setter; -1 means no state has been entered yet.
	/// </summary>
	public const int ST_START = 0;
	public const int ST_RUN = 1;
	public const int ST_OVER = 2;
	public const int ST_ANIMATION = 4;
	public const int ST_AFTER_COLLIDE = 5;
	public const int ST_PAUSE = 6;
	public const int ST_RESET = 7;
	public const int ST_MAGNETIC = 8;
	public const int ST_GOD = 9;
	public const int ST_COUNTDOWN = 10;
	public const int ST_DEMO = 11;

	const int FORWARD = 0;
	const int LEFT = 1;
	const int RIGHT = 2;

	public const float MAX_GRAVITY_SENSOR_SCALE = 0.4f;
	
	static GameObject mycar;			// 对象我的车
	public static Transform mycar_transform;	// 我的车信息
	static Vector3 mycar_initialPos;		// 初始位置
	/// <summary>
	/// Only its x is reused when steering leans the car; the y and z angles are rewritten from the
	/// steering value.
	/// </summary>
	static Vector3 mycar_initEulerAngle;
	static Quaternion mycar_initRotation;
	static BoxCollider mycar_collider;		// 我的车碰撞信息
	static Animation mycar_wheel_animation;		// 车轮动画
	public enum SPEED_STATE {
		NORMAL			= 0,
		SPEED_UP		= 1,
		SLOW_DOWN		= 2,
		BRAKE			= 3
	};

	static Transform camera_transform;		// 摄像机信息
	static Vector3 camera_move;				// 摄像机偏离相对位置
	/// <summary>
	/// Built in LoadMyCar as (camera start x, camera start y, minus the car-to-camera distance),
	/// and added to camera_move in running frames so the camera trails the car.
	/// </summary>
	static Vector3 camera_initOffset;		// 摄像机起始位置相对车辆偏移
	public static Vector3 camera_initialPos;	// 摄像机起始位置
	/// <summary>
	/// Car start z minus camera start z; UpdateCar subtracts it from the camera z to get the
	/// cut-off it passes to Car.UpdateActiveCars.
	/// </summary>
	static public float camera_car_init_distance = 0;//摄像机对车距离
	
	static Quaternion camera_initialQua;	// 摄像机起始方向

	private float speed_after_collide;		// 碰撞的车辆速度
	private float game_start_time;			// 游戏开始时间

	public static float gravitySensorScale = 1;		//重力灵敏度

	/// <summary>
	/// Set to the pickup time, then to float.MaxValue once the effect is hidden, so the timeout
	/// check in Update fires only once per pickup.
	/// </summary>
	private float last_magnetic_time;		// 上次发生磁铁事件
	private float last_god_time;			// 上次发生无敌事件

	private static bool isShowGas = false; 	// 是否显示喷气 
	private Shader alphaColor_shader;
	private Shader solid_shader;
	private Shader alpha_shader;
	static public float acc_DirX = 0;				// 水平重力感应方式加速度
	/// <summary>
	/// Filled in LoadMyCar by matching shader names, so SetCarHiding and SetCarUnHiding know which
	/// shader to give each material back.
	/// </summary>
	private static readonly List<Material> mycar_solidShader_materials = new List<Material>();
	private static readonly List<Material> mycar_alphaShader_materials = new List<Material>();
	static int selectCar;	
	public static float maxSpeed ;

	static GameUI ui;									// 调用UI接口
	static GameScene scene;								// 调用场景接口
	SPEED_STATE _curSpeedState;

	public Transform policeCar;							// 警车
	public PoliceCar police;							// 警察对象

	/// <summary>
	/// Five flags, one for each of the 1000 to 5000 metre cues; InitGame refills them, and
	/// UpdateScore reads indexes 0 to 4, so they must exist before scoring starts.
	/// </summary>
	private static List<bool> hasShowedAchieSignList = new List<bool>();
	/// <summary>
	/// Bonus added to the speed score multiplier; InitGame sets it from the car's base step plus
	/// its reinforced score.
	/// </summary>
	private static int carScoreTimes = 0;

	private static Vector3 _moveAcc;
	private static Vector3 _moveSpeed;

	static Game _instance;				 // 实例
	public static Game Instance {
		get {
			if (_instance == null) {
				// Found lazily in the scene; FirstStart also sets it directly and OnDestroy clears
				// it.
				_instance = FindObjectOfType(typeof(Game)) as Game;
			}
			return _instance;
		}
	}

	public bool SoundOff {
		set {
			// Ignored until FirstStart has created the police car.
			if (police != null) {
				police.soundOff = value;
			}
		}
	}

	/// <summary>
	/// Previous steering time and value, used only to limit how often the turn sound plays.
	/// </summary>
	private float last_sense_time;
	private float last_sense_x;

	/// <summary>
	/// Reads a steering value x and the throttle, then leans and shifts the car, checks the road
	/// edges, and moves speed by the current speed state. In button mode each live touch is tested
	/// in UI-camera world space against the left, right and brake colliders. Left and right give x
	/// = ∓sqrt(touch.deltaTime), capped at 1; for example deltaTime 0.04 on left gives -0.2. A
	/// touch outside all three buttons counts as throttle.
	/// </summary>
	void UpdateMyCarByGravitySense() {
		float x = 0;

		if (!LocalDB.isGravitySensor) {
			bool find = false; 
			foreach (Touch touch in Input.touches) {
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					Vector3 point =  UICamera.currentCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
				
					Vector2 center = ui.transform.FindChild("leftButton").position;
					Vector3 size = ui.transform.FindChild("leftButton").gameObject.collider.bounds.size;
				
					if(contains(point, center, size)) {
						x = -(float)Math.Sqrt(touch.deltaTime);
						if(x < -1) {
							x = -1; 
						}
					} else {
						center = ui.transform.FindChild("rightButton").position;
						size = ui.transform.FindChild("rightButton").gameObject.collider.bounds.size;
						if (contains(point, center, size)) {
							x = (float)Math.Sqrt(touch.deltaTime);
							if(x > 1) {
								x = 1;
							}
						} else {
							center = ui.transform.FindChild("BtnBrake").position;
							size = ui.transform.FindChild("BtnBrake").gameObject.collider.bounds.size;

							if(contains(point, center, size)) {
								// A touch on the brake button is not throttle; braking itself is
								// started through Brake.
								continue;
							}
							curSpeedState = SPEED_STATE.SPEED_UP;
							find = true;
							if(!isShowGas) {
								ShowCarGas();
							}
						}
					}
				}
			}

			// With no throttle touch and no braking, the state falls to NORMAL when within 4 of
			// start speed, otherwise to SLOW_DOWN, which slows down gradually.
			if (!find && _curSpeedState != SPEED_STATE.BRAKE) {
				if (moveSpeed.z - Global.START_CAR_SPEED.z < 4) {
					curSpeedState = SPEED_STATE.NORMAL;
				} else {
					curSpeedState = SPEED_STATE.SLOW_DOWN;
				}
				if(isShowGas) {
					ShowCarGas(false);
				}

			}
		} else {
			// Tilt mode: steering comes from the device's y acceleration scaled by
			// gravitySensorScale, and any touch except the brake button is throttle.
			x = -Input.acceleration.y * gravitySensorScale;

			
			bool find = false;
			foreach (Touch touch in Input.touches) {
				if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled) {
					Vector3 point =  UICamera.currentCamera.ScreenToWorldPoint(new Vector3(touch.position.x, touch.position.y, 0));
					
					Vector2 center = ui.transform.FindChild("BtnBrake").position;
					Vector3 size = ui.transform.FindChild("BtnBrake").gameObject.collider.bounds.size;
					
					if(contains(point, center, size)) {
						continue;
					}
					curSpeedState = SPEED_STATE.SPEED_UP;
					find = true;
					if(!isShowGas) {
						ShowCarGas();
					}
				}
			}
			if (!find && _curSpeedState != SPEED_STATE.BRAKE) {
				if (moveSpeed.z - Global.START_CAR_SPEED.z < 4) {
					curSpeedState = SPEED_STATE.NORMAL;
				} else {
					curSpeedState = SPEED_STATE.SLOW_DOWN;
				}
				if(isShowGas) {
					ShowCarGas(false);
				}
			}
		}

		// While paused, input still updates the speed state, but the car does not move.
		if (Global.m_gamePause) {
			return;
		}
		// The turn sound plays only when steering is at least 0.1, the last sample is under 0.1 s
		// old and x changed by 0.02 or more.
		if (Mathf.Abs (x) >= 0.1f && last_sense_time != 0) {
			if (Time.time - last_sense_time <= 0.1f && Mathf.Abs (x - last_sense_x) >= 0.02f) {
				last_sense_time = Time.time;
				last_sense_x = x;

				Facade.Instance.SendNotification ("playSound", "car_turn");
			}
		}

		// Lean: 0.01 is taken off the magnitude, the result is squared with its sign kept and
		// multiplied by 120, then capped at ±5 degrees for both yaw and roll. For example x = 0.11
		// gives 0.1·0.1·120 = 1.2 degrees, while x = 0.3 gives 10.09, capped to 5.
		float scaleX = x ;
		float min_scaleX = 0.01f;
		
		if (Mathf.Abs (scaleX) >= min_scaleX) {
			if (scaleX > 0) {
				scaleX -= min_scaleX;
				if (scaleX < 0) {
					scaleX = 0;
				}
			} else {
				if (scaleX <= 0) {
					scaleX += min_scaleX;
					if (scaleX > 0) {
						scaleX = 0;
					}
				}	
			}
			float distance_x = scaleX * Mathf.Abs (scaleX) * 120;
			float limit = 5;
			
			distance_x = distance_x >= limit ? limit : distance_x <= -limit ? -limit : distance_x;
			
			float distance_y = scaleX * Mathf.Abs (scaleX) * 120;
			distance_y = distance_y >= limit ? limit : distance_y <= -limit ? -limit : distance_y;
			mycar_transform.eulerAngles =
					new Vector3 (mycar_initEulerAngle.x,  distance_y,  distance_x);
		}
		// x is added as world units per frame, not scaled by deltaTime.
		mycar_transform.position += new Vector3 (x, 0, 0);
		last_sense_time = Time.time;
		last_sense_x = x;

		Vector3 new_car_pos = mycar_transform.position;
		// The road edges are at x = ±8, so dist is the room left. Within 2 units the blood overlay
		// shows 1.2 - dist/2 (dist 1 gives 0.7). At or past the edge the car crashes, and the
		// speed update is skipped.
		float dist = 8 - (new_car_pos.x > 0 ? new_car_pos.x : -new_car_pos.x);
		if (dist <= 2) {
			ui.ShowBlood (1.2f - dist / 2);
			if (dist <= 0) {
				state = ST_AFTER_COLLIDE;
				speed_after_collide = 20;
				return;
			}
		} else {
			ui.ShowBlood (0);
		}
		// SPEED_UP adds moveAcc·deltaTime up to maxSpeed. SLOW_DOWN subtracts the same until start
		// speed, then returns to NORMAL. BRAKE subtracts four times as fast until below 30% of
		// start speed, then schedules ResetSpeed once, 3.5 s later.
		switch (_curSpeedState) {
		    case SPEED_STATE.NORMAL:
				// 恢复到起始速度
				if (_moveSpeed.z < (Global.START_CAR_SPEED.z - moveAcc.z * Time.deltaTime * 5)) {
					moveSpeed = Global.START_CAR_SPEED;
				} else if (_moveSpeed.z > (Global.START_CAR_SPEED.z + moveAcc.z * Time.deltaTime * 5)) {
					moveSpeed = Global.START_CAR_SPEED; 
				} else {
					moveSpeed = Global.START_CAR_SPEED; 
				}
				break; 
			case SPEED_STATE.SPEED_UP:
				if (_moveSpeed.z >= maxSpeed) {
					// Writing the field directly skips the moveSpeed setter, so wheel animation,
					// speed display and multiplier are not refreshed here.
					_moveSpeed.z = maxSpeed;
				} else {
					moveSpeed += moveAcc * Time.deltaTime;
				}
				break;
			case SPEED_STATE.SLOW_DOWN:
				// 减速到起始速度
				if (_moveSpeed.z <= Global.START_CAR_SPEED.z) {
					moveSpeed = Global.START_CAR_SPEED;
					curSpeedState = SPEED_STATE.NORMAL;
				} else {
					moveSpeed -= moveAcc * Time.deltaTime;
				}
				break;
		case SPEED_STATE.BRAKE:
			//刹车到0.3倍，3.5秒后恢复到正常速度
			if(_moveSpeed.z < Global.START_CAR_SPEED.z * 0.3) {
				if (!IsInvoking ("ResetSpeed")) Invoke ("ResetSpeed", 3.5f);
			} else {
				moveSpeed -= moveAcc * Time.deltaTime * 4;
			}
			break;
		}	
		
	}

	/// <summary>
	/// Rectangle test on x and y only, edges included; size is the full extent, so half of it is
	/// used on each side of center.
	/// </summary>
	bool contains(Vector3 point, Vector3 center, Vector3 size)
	{
		if(point.x < center.x - size.x / 2 || point.x > center.x + size.x / 2
		   || point.y < center.y - size.y / 2 || point.y > center.y + size.y / 2) {
			return false;
		}
		return true;
	}
	
	// 运行过程
	void Update() {
		// Checked before the pause early-out, so these keys can always pause.
		if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.Menu)) {
			Pause ();
		}


		if (scene == null || Global.m_gamePause) {
			return;
		}
		scene.UpdateItems ();
			switch (_curState) {
				case ST_RUN:
				case ST_GOD:
				case ST_MAGNETIC:
					// Magnet lasts 13 s and invincibility 7 s after pickup; HideGod receives
					// SetCarUnHiding so the car turns solid again when the effect ends.
					if (Global.isShowMagnet && (Time.time - last_magnetic_time > 13)) {
						last_magnetic_time = float.MaxValue;
						ui.HideMagnet (3.0f);
					}
						if (Global.isShowGod && (Time.time - last_god_time > 7)) {
							last_god_time = float.MaxValue;
							ui.HideGod (3.0f, SetCarUnHiding);
						}
					// Order matters: traffic moves, input is applied, then traffic hits are
					// checked. A crash set during input still lets the rest of this branch run
					// this frame.
					UpdateCar ();
					UpdateMyCarByGravitySense ();
					UpdateDetectCollisionWithCars ();
					// Spawning, timer and score run only on every fifth frame.
					if (Time.frameCount % 5 == 0) {
						scene.GenerateAllItems ();
						UpdateTime ();
						UpdateScore ();
					}
					// 移动汽车
					mycar_transform.position += moveSpeed * Time.deltaTime;	
					//移动摄像机
					ReviseCameraX (mycar_transform.position);
					// Camera z follows the car exactly; x is eased separately by ReviseCameraX.
					camera_move.z = mycar_transform.position.z;
				    camera_transform.position = camera_move + camera_initOffset;
					
					DetectCollisionWithItems();
					scene.UpdateGround();
					break;
				// The Rigidbody is added once and reused until Reset removes it. Each frame adds a
				// small forward force and a random yaw torque, and cuts z speed by
				// speed_after_collide. The car moves only while less than 50 units ahead of the
				// camera. At zero speed the run ends if no lives are left, otherwise it resets.
				case ST_AFTER_COLLIDE:	
					if (isShowGas) {
						ShowCarGas(false);
					}
					Rigidbody _body = mycar.GetComponent<Rigidbody>();
					if (_body == null) {
						_body = mycar.AddComponent<Rigidbody>();
					}
					_body.mass = Global.MY_CAR_MASS[selectCar];
					_body.drag = Global.MY_CAR_DRAG[selectCar];
					_body.AddRelativeForce(new Vector3(0,0, 10));
					_body.AddTorque(new Vector3(0f, UnityEngine.Random.Range(0, 360), 0));
					_moveSpeed.z -= speed_after_collide;
					if ((mycar_transform.position.z < camera_transform.position.z + 50)) {
						mycar_transform.position += _moveSpeed * Time.deltaTime;
					}
					
					if (_moveSpeed.z <= 0) {
						_moveSpeed.z = 0;
						if (carLife <= 0) {
							state = ST_OVER;
						} else {
							state = ST_RESET;
						}
					}
					break;
				case ST_START:
					// The car starts behind its running spot and drives up until it is the start
					// distance ahead of the camera, then the run begins.
					if (mycar_transform.position.z  >= (camera_transform.position.z  - camera_initOffset.z)) {
						// 切换到运行状态
						state = ST_RUN;
					} else {
						ShowMyCar ();
						
						scene.GenerateAllItems ();
						UpdateTime ();
						UpdateScore ();
						UpdateCar ();
					}
					break;
				case ST_COUNTDOWN:
					// Same approach as ST_START, but it ends in ST_DEMO, which moves car and
					// camera with no input or spawning until StartGame switches to ST_RUN.
					if (mycar_transform.position.z  >= (camera_transform.position.z  - camera_initOffset.z)) {
						// 切换到运行状态
						state = ST_DEMO;
					} else {
						ShowMyCar ();
					}
					break;
				case ST_DEMO:
					// 移动汽车
					mycar_transform.position += moveSpeed * Time.deltaTime;	
					//移动摄像机
					camera_move.z = mycar_transform.position.z;
					camera_transform.position = camera_move + camera_initOffset;
					scene.UpdateGround();
					break;
				case ST_RESET:
					// The car is not moved here. The camera moves forward at moveSpeed.z (0.6×
					// start speed from the setter) until it reaches the car, then Reset puts the
					// car back in lane.
					if (mycar_transform.position.z <= camera_transform.position.z) {
						// 恢复
						Reset ();
					
					} else {
						ReviseCameraX (camera_initialPos);
						camera_move.y = camera_initialPos.y;
						
						camera_move.z = camera_transform.position.z + moveSpeed.z * Time.deltaTime;
						camera_transform.position = camera_move;
						UpdateCar ();
						scene.UpdateGround();
					}
					break;
			}
	}

	/// <summary>
	/// Adds 10 per frame until start speed is reached, so it may overshoot by up to 10. The car
	/// moves at 1.2× the camera's speed, gaining 0.2·speed·deltaTime on it each frame.
	/// </summary>
	void ShowMyCar() {
		// 最大加速度
		if (_moveSpeed.z < Global.START_CAR_SPEED.z) {
			_moveSpeed.z += 10;
		}
		mycar_transform.position += _moveSpeed * 1.2f * Time.deltaTime;
		ReviseCameraX (camera_initialPos);
		camera_move.y = camera_initialPos.y;
		
		camera_move.z += _moveSpeed.z * Time.deltaTime;
		camera_transform.position = camera_move;
		scene.UpdateGround();
	}

	/// <summary>
	/// Moves camera x toward pos.x by at most 0.06 per frame and snaps once within 0.06; a gap of
	/// 0.2 becomes 0.14 the next frame.
	/// </summary>
	void ReviseCameraX(Vector3 pos) {
		float dif = camera_move.x - pos.x;
		if (dif > 0.06f) {  //0.06见铁轨基准
			camera_move.x -= 0.06f;
		} else if (dif < -0.06f) {
			camera_move.x += 0.06f;
		} else {
			camera_move.x = pos.x;
		}
	}

	public void Revival() {
		// Restores only the car's base lives; InitGame also adds the reinforced lives.
		carLife = Global.CAR_LIFE[selectCar];
		state = ST_START;
	}
	
	public void UpdateTime() {
		// Milliseconds since StartGame set game_start_time.
		ui.time = (int)((Time.time - game_start_time) * 1000f);
	}

	/// <summary>
	/// While the magnet is on, coins within 30 units that are not already moving fly toward the
	/// car. The loop runs from the end so removing an item does not shift the ones not yet visited.
	/// It stops after the first item hit in a frame. Items behind the camera z plus half the start
	/// z distance are disposed.
	/// </summary>
	public void DetectCollisionWithItems() {
		if (scene.list_items.Count == 0) {
			return;
		}
		if (Global.isShowMagnet) {
			List<Item> yuanbaos = scene.GetItem (0);	// 金币
			Vector3 my_pos = mycar_transform.position;
			foreach (Item yuanbao in yuanbaos) {
				if (!yuanbao.isMoving && (Vector3.Distance(my_pos, yuanbao.transform.position) < 30)) {
					yuanbao.MoveTo(mycar_transform);
				}
			}
		}
		for (int i = scene.list_items.Count - 1; i >= 0; --i) {	// 遍历所有道具
			Item item = scene.list_items [i];
			if (item == null) {
				continue;
			}
			if (item.HitTest(mycar_collider.bounds)) {		//判断碰撞
				Facade.Instance.SendNotification("playSound", "eat_coins");
				switch(item.Type){
				case 0:	// 金币
					GetCoin(item);
					break;
				case 1:	// 磁铁
					last_magnetic_time = Time.time;
					ui.ShowMagnet();
					break;
				case 2:	// 无敌
					last_god_time = Time.time;
					SetCarHiding();
					ui.ShowGod();
					break;
				case 3:	// 加血
					carLife+= 1;
					break;
				}
				// Coins were already deactivated and removed by GetCoin, so only other types are
				// disposed here.
				if(item.Type != 0) {
					item.Dispose();
					scene.list_items.Remove(item);
				}
				
				break;
			} else if (item.transform.position.z <= camera_transform.position.z + Mathf.Abs(camera_initialPos.z) / 2) {	// 移除当前摄像机一半外的道具
				item.Dispose();
				scene.list_items.Remove(item);
			}
		}
	}

	// 破车
	public void SetCarHiding() {
		// Swaps to the alpha-colour shader with a faint tint. These are shared materials, so every
		// renderer using them changes; OnDestroy and LoadMyCar restore them.
		foreach (Material _m in mycar_solidShader_materials) {	// 必须为材质m个数的数组
			_m.shader = alphaColor_shader;	// 透明
			_m.SetColor("_TintColor", new Color(1, 1, 1, 0.2117647f));
		}
		foreach (Material _m in mycar_alphaShader_materials) {	// 必须为材质m个数的数组
			_m.shader = alphaColor_shader;	// 透明
			_m.SetColor("_TintColor", new Color(1, 1, 1, 0.2117647f));
		}
	}

	// 实车
	public void SetCarUnHiding() {
		foreach (Material _m in mycar_solidShader_materials) {	// 必须为材质m个数的数组
			_m.shader = solid_shader;
		}
		foreach (Material _m in mycar_alphaShader_materials) {	// 必须为材质m个数的数组
			_m.shader = alpha_shader;
		}
	}
	
	void UpdateDetectCollisionWithCars() {
		// Invincibility skips traffic collisions.
		if (Global.isShowGod) return; // 无敌忽略碰撞
		if (Car.HitTestWithActiveCars(mycar_collider)) {
			// 与其他对象碰撞
			state = Game.ST_AFTER_COLLIDE;
		}
	}

	/// <summary>
	/// Distance grows by deltaTime·90 per call. The NPC cap is 2 plus one per 1000 m, up to 10; at
	/// 3500 m it is 5. Score grows by the multiplier times the same amount.
	/// </summary>
	private void UpdateScore() {
		float addition = Time.deltaTime * 90;

		Global.m_distance += addition;
		Global.maxNpcCarNum = 2 + (int)(Global.m_distance / 1000.0f);
		Global.maxNpcCarNum = Global.maxNpcCarNum > 10 ? 10 : Global.maxNpcCarNum;
		ui.distance = (int)Global.m_distance;

		Global.m_score += Global.m_scoreMultiFactor * addition;

		ui.score = (int)Global.m_score;

		ui.coinNum = LocalDB.gold;

		// Each cue fires once per game, and only while the distance is inside its 1000-metre
		// window. The else-if chain shows at most one per call and saves it to LocalDB.
		if (!hasShowedAchieSignList[0] && ui.distance > 1000 && ui.distance < 2000) {
			hasShowedAchieSignList[0] = true;
			ui.achievementSignMeter = 1000;
			ui.ShowAchievementCue();
			LocalDB.saveAchievement("1000meter", (int)Achievement_S.UNLOCKED_ACHIEVEMENT);
			LocalDB.save();
		} else if (!hasShowedAchieSignList[1] && ui.distance > 2000 && ui.distance < 3000) {
			hasShowedAchieSignList[1] = true;
			ui.achievementSignMeter = 2000;
			ui.ShowAchievementCue();
			LocalDB.saveAchievement("2000meter", (int)Achievement_S.UNLOCKED_ACHIEVEMENT);
			LocalDB.save();
		} else if (!hasShowedAchieSignList[2] && ui.distance > 3000 && ui.distance < 4000) {
			hasShowedAchieSignList[2] = true;
			ui.achievementSignMeter = 3000;
			ui.ShowAchievementCue();
			LocalDB.saveAchievement("3000meter", (int)Achievement_S.UNLOCKED_ACHIEVEMENT);
			LocalDB.save();
		} else if (!hasShowedAchieSignList[3] && ui.distance > 4000 && ui.distance < 5000) {
			hasShowedAchieSignList[3] = true;
			ui.achievementSignMeter = 4000;
			ui.ShowAchievementCue();
			LocalDB.saveAchievement("4000meter", (int)Achievement_S.UNLOCKED_ACHIEVEMENT);
			LocalDB.save();
		} else if (!hasShowedAchieSignList[4] && ui.distance > 5000 && ui.distance < 6000) {
			hasShowedAchieSignList[4] = true;
			ui.achievementSignMeter = 5000;
			ui.ShowAchievementCue();
			LocalDB.saveAchievement("5000meter", (int)Achievement_S.UNLOCKED_ACHIEVEMENT);
			LocalDB.save();
		}
	}

	private void UpdateCar() {
		// Traffic is updated against a cut-off behind the camera; the police car and NPC spawning
		// run only every tenth frame.
		Car.UpdateActiveCars(camera_transform.position.z - camera_car_init_distance);
		if (Time.frameCount % 10 == 0) {
			police.Active();
			NpcCar.GenerateNpcCars();
		}
	}

	// 获取世界坐标
	public Vector3 GetPhyWorldPoint() {
		// Casts from the mouse position up to 10000 units; a miss returns the zero vector, which
		// looks the same as a hit at the origin.
		Vector3 hitPoint = Vector3.zero; 
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		hit = new RaycastHit();
		
		if(Physics.Raycast(ray, out hit, 10000)) {
			hitPoint = hit.point;

		}
		return  hitPoint;
	}
	
	/// <summary>
	/// Tests x and z only, bounds included; the point's height is ignored.
	/// </summary>
	public bool IsPointInBounds(Bounds _bounds, Vector3 _point)
	{
		bool isInBounds = false;
		Vector3 min = _bounds.min;
		Vector3 max = _bounds.max;
		// 在包围盒内区域
		if(_point.x >= min.x && _point.x <= max.x)
		{
			if(_point.z >= min.z && _point.z <= max.z)
			{
				isInBounds = true;
			}
		}
		return isInBounds;
	}


	Vector3 GetScreenPoint(Vector3 worldPoint) {
		Vector3 screenPoint = Camera.main.WorldToScreenPoint (worldPoint);
		return screenPoint;
	}

	// 动态设置车移动速度
	public static Vector3 moveSpeed {
		get {
			return _moveSpeed;
		} set {
			if (_moveSpeed.z == value.z) {
				return;
			}
			float max_speed = maxSpeed;
			value.z = value.z > max_speed ? max_speed : value.z < 0 ? 0 : value.z;
			_moveSpeed = value;
			float cur_speed = _moveSpeed.z;
			foreach (AnimationState _state in mycar_wheel_animation) {
				_state.speed = 1 + (cur_speed - Global.START_CAR_SPEED.z) / (max_speed - Global.START_CAR_SPEED.z);
			}
			ui.speed = cur_speed;
			float normal_speed = Global.START_CAR_SPEED.z;
			int carScoreMulti;
			if (cur_speed > normal_speed) {
				carScoreMulti = (int)((cur_speed - normal_speed) / Global.SCORE_MULTI_STEP[selectCar]);
				if (carScoreMulti < 1) {
					carScoreMulti = 1;
				}
				carScoreMulti += carScoreTimes - 1;
				if (carScoreMulti != Global.m_scoreMultiFactor) {
					ui.scoreTimes = carScoreMulti;
					Global.m_scoreMultiFactor = carScoreMulti;
				}
			}
		}
	}

	/// <summary>
	/// Lives are stored in the UI; writes are clamped to 0 up to base plus reinforced lives.
	/// </summary>
	public int carLife {
		get {
			return ui.life;
		} set {
			if(value > Global.CAR_LIFE[selectCar] + LocalDB.reinforcedLife[LocalDB.selectCar])
			{
				value = Global.CAR_LIFE[selectCar] + LocalDB.reinforcedLife[LocalDB.selectCar];
			}
			else if(value < 0)
			{
				value = 0;
			}
			ui.life = value;
		}
	}

	// 获取金币
	static void GetCoin(Item item, bool destroyFlag = true)
	{
		LocalDB.gold += 5;
		Effects.Show (Effects.E_COIN, item.transform.position, 5); // 5为金币上升值
		item.SetActiveRecursively (false, true);
		scene.list_items.Remove(item);
	}

	/// <summary>
	/// Any z of 0 or less reverts to the car's own acceleration on the next read.
	/// </summary>
	public Vector3 moveAcc {
		get {
			if(_moveAcc.z <= 0)			// 加速度复原
				_moveAcc = Global.CAR_ACCS [selectCar];
			return _moveAcc;
		} set {
			_moveAcc = value;
		}
	}

	// 刹车
	public void Brake() {
		curSpeedState = SPEED_STATE.BRAKE;
		ui.brakeEnabled = false;
		Invoke("EnableBrake", 5);
	}

	// 复原速度
	void ResetSpeed()
	{
		curSpeedState = SPEED_STATE.NORMAL;
	}
	
	// 允许刹车
	void EnableBrake()
	{
		ui.brakeEnabled = true;
	}

	/// <summary>
	/// Only real changes play or stop sound: the "run" loop plays while speeding up and stops for
	/// every other state.
	/// </summary>
	public SPEED_STATE curSpeedState {
		set {
			if (_curSpeedState == value) {
				return;
			}
			_curSpeedState = value;
			if (value == SPEED_STATE.SPEED_UP) {
				Facade.Instance.SendNotification("playSoundLoop", "run");
			} else {
				Facade.Instance.SendNotification("stopSound", "run");
			}
		}
	}


	/// <summary>
	/// Scheduled by FirstStart, first after 50 s, then every 30 s.
	/// </summary>
	private void GC() {
		Debug.Log("CALL GC");
		SafeObjPool<GameObject>.GC();
	}

	/// <summary>
	/// Toggles the child objects gas1 and gas2 if they exist; isShowGas lets callers skip the
	/// lookup when nothing would change.
	/// </summary>
	private void ShowCarGas(bool value = true){
		Transform tr = mycar_transform.Find("gas1");
		if (tr) {
			tr.gameObject.active = value;
		}
		tr = mycar_transform.Find("gas2");
		if (tr) {
			tr.gameObject.active = value;
		}
		isShowGas = value;
	}

	/// <summary>
	/// Steering offset and camera easing are fixed per-frame steps, so their pace depends on this
	/// frame rate.
	/// </summary>
	void Awake() {
		Application.targetFrameRate = 30;
		TaltetixFacade.Instance.ShowAd (AD_MODE.BANNER, AD_POS.MIDDLE_BOTTOM);
	}

	void OnDestroy() {
		SetCarUnHiding();
		_instance = null;
	}

	/// <summary>
	/// Needs FirstStart's shaders and camera start position. It replaces any earlier car, loads the
	/// prefab "Car/Moto" plus the selected index, and records the start transform and camera
	/// offset. It sorts materials from the root renderer and child MeshRenderers by shader name;
	/// materials matching neither shader are left out.
	/// </summary>
	void LoadMyCar() {
		SetCarUnHiding();
		if (mycar != null) {
			Destroy(mycar); // 刷新数据
		}
		selectCar = LocalDB.selectCar;
		maxSpeed = Global.MAX_CAR_SPEED [selectCar];
		GameObject obj_mycar = Resources.Load("Car/Moto" + selectCar) as GameObject;
		mycar = Instantiate (obj_mycar) as GameObject;
		mycar.name = "mycar";
		mycar_transform = mycar.transform;
		mycar_collider = mycar.GetComponent<BoxCollider>();
		mycar_wheel_animation = mycar.GetComponent<Animation>();
		mycar_initialPos = mycar_transform.position;
		mycar_initEulerAngle = mycar_transform.eulerAngles;
		mycar_initRotation = mycar_transform.rotation;
			camera_car_init_distance = mycar_initialPos.z - camera_initialPos.z;
		// 摄像机在车后，所以负offset
		camera_initOffset = new Vector3(camera_initialPos.x, camera_initialPos.y, -camera_car_init_distance);
		camera_move = Vector3.zero;
		// 获取shader
		mycar_solidShader_materials.Clear ();
		mycar_alphaShader_materials.Clear ();
		if (mycar.renderer != null) {
			foreach (Material _m in mycar.renderer.sharedMaterials) {
				if (_m.shader.name == alpha_shader.name) {
					mycar_alphaShader_materials.Add(_m);
				} else if (_m.shader.name == solid_shader.name) {
					mycar_solidShader_materials.Add(_m);
				}
			}
		}
		MeshRenderer[] childRenderers = mycar.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer _cr in childRenderers) {
			foreach (Material _m in _cr.sharedMaterials) {
				if (_m.shader.name == alpha_shader.name) {
					mycar_alphaShader_materials.Add(_m);
				} else if (_m.shader.name == solid_shader.name) {
					mycar_solidShader_materials.Add(_m);
				}
			}
		}
	}

	/// <summary>
	/// Resets the camera, loads the car, places it one start distance behind its spot, then resets
	/// UI, globals, the five cue flags, scene, acceleration and lives before the countdown begins.
	/// </summary>
	public void InitGame() {
		camera_transform.position = camera_initialPos;
		camera_move = Vector3.zero;

		carScoreTimes = Global.ORIGINAL_SCORE_MULTI_STEP_INT [LocalDB.selectCar]
			+ LocalDB.reinforcedScore [LocalDB.selectCar];
		LoadMyCar();
		
		Vector3 initialPos = mycar_initialPos;
		initialPos.z += camera_initOffset.z;
		mycar_transform.position = initialPos;
		
		//防止gas
		ShowCarGas (false);
		curSpeedState = SPEED_STATE.NORMAL;

		ui.gameObject.SetActiveRecursively(true);
		ui.Reset(true);
		ui.StartGame();
		Global.m_gamePause = false;
		Global.maxNpcCarNum = 2;
		Global.m_score = 0;
		Global.m_distance = 0;
		hasShowedAchieSignList.Clear ();
		for (int i = 0; i < 5; ++i) {
			hasShowedAchieSignList.Add(false);
		}
		//分数倍率不固定，不可置1
		scene.InitScene();
		_moveAcc = Global.CAR_ACCS[selectCar];
		carLife = Global.CAR_LIFE[selectCar] + LocalDB.reinforcedLife[LocalDB.selectCar];
		StartCountDown();
	}

	public void FirstStart() {
		_instance = this;
		// The script must sit on the camera, since its own transform is used as the camera.
		camera_transform = transform;
		camera_initialPos = camera_transform.position;

		ui = GameUI.instance;
		scene = GameScene.Instance;

		InvokeRepeating("GC", 50f, 30f);

		alphaColor_shader = Shader.Find("iPhone/AlphaBlend_Color");
		alpha_shader = Shader.Find("iPhone/AlphaBlend");
		solid_shader = Shader.Find("iPhone/SolidTexture");

		police = new PoliceCar(policeCar);

		InitGame();

	}


	// 倒计时
	public void StartCountDown() {
		// Restores solid materials in case the run ended while invincible.
		state = ST_COUNTDOWN;
		SetCarUnHiding ();
		Facade.Instance.SendNotification("countdown");
	}


	// 重玩
	public void RestartGame() {
		Dispose ();
		InitGame ();
	}

	// 销毁场景元素
	public void Dispose() {
		scene.DestroyGameScene();
		Car.ClearActiveCars();
	}

	/// <summary>
	/// Used after a crash with lives left: clears traffic and road items, removes the crash
	/// Rigidbody, and restores lane x, height and rotation while keeping the car's z.
	/// </summary>
	public void Reset() {
		Global.m_gamePause = false;
		curSpeedState = SPEED_STATE.NORMAL;
		ui.Reset (false);
		ShowCarGas (false);
		Car.ClearActiveCars();
		scene.ClearRoadItem();
		Rigidbody body = mycar.GetComponent<Rigidbody>();
		if (body != null) {
			Destroy(body);
		}
		mycar_transform.position = new Vector3(mycar_initialPos.x, mycar_initialPos.y, mycar_transform.position.z);
		mycar_transform.rotation = mycar_initRotation;
		state = ST_START;
	}
	
	public void StartGame() {
		state = ST_RUN;
		// The only place game_start_time is set, so UpdateTime counts from here.
		game_start_time = Time.time;
		ui.StartGame();
		Facade.Instance.SendNotification("playBgMusic");
	}

	// 继续
	public void Resume() {
		Global.m_gamePause = false;
		// Shows the brake and pause buttons again; pausing itself only sets the flag.
		ui.brake.gameObject.active = true;
		ui.pause.active = true;
	}

	// 暂停
	public void Pause() {
		Global.m_gamePause = true;
	}

	void OnApplicationFocus (bool value) {
	}

	private delegate void Callback ();

	/// <summary>
	/// Each value applies its side effects before being stored. ST_AFTER_COLLIDE plays the crash
	/// sound, removes item colliders, halves speed and takes one life. For ST_OVER the final
	/// assignment stores ST_OVER, which Update has no case for, so the run stops.
	/// </summary>
	public int state {
		get {
			return _curState;
		} set {
			switch (value) {
				case ST_RUN:
					camera_move = Vector3.zero;
					break;
				case ST_START:
				case ST_COUNTDOWN:
					Global.m_gamePause = false;
					_moveSpeed = Global.START_CAR_SPEED * 0.5f;
					break;
				case ST_DEMO:
					Global.m_gamePause = false;
					_moveSpeed = Global.START_CAR_SPEED;
					camera_move = Vector3.zero;
					break;
				case ST_RESET:
					Global.m_gamePause = false;
					_moveSpeed = Global.START_CAR_SPEED * 0.6f;
					break;
				case ST_OVER:
					Global.m_gamePause = true;
					curSpeedState = Game.SPEED_STATE.NORMAL;
					_curState = -1;
					ui.gameObject.SetActiveRecursively(false);
					Facade.Instance.SendNotification("gameOver");
					break;
				case ST_AFTER_COLLIDE:
					Facade.Instance.SendNotification("playSound", "car-collision");
						speed_after_collide = 20;
						scene.RemoveItemCollider();
						_moveSpeed = Global.START_CAR_SPEED * 0.5f;
						carLife--;
					break;
			}
			_curState = value;
		}
	}

	/// <summary>
	/// -1 until the first transition, so Update's switch does nothing before that.
	/// </summary>
	private int _curState = -1;

	public void ShowBanner() {
		// Same banner request as Awake, for callers that need to show it again.
		TaltetixFacade.Instance.ShowAd (AD_MODE.BANNER, AD_POS.MIDDLE_BOTTOM);
	}
}
