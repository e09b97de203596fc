/*
 * Drives the in-race HUD. Start loads LocalDB, finds every child widget by name and registers a
 * GameMediator, and the static instance is set there for other code to reach. Public properties
 * then write score, speed, time, life and similar values into labels, sliders and scales. Several
 * integer properties read their value back by parsing the label text, so those labels are the only
 * store of those values. Icons and cues appear and vanish through GoKit tweens. speed is tweened
 * by name, so it must stay a public float property called speed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using IceEngine.Interfaces;
using IceEngine.Patterns;
using IceEngine.Utils;

public class GameUI : MonoBehaviour {
    
    private GameObject BLOOD_EFFECT;
    public static GameUI instance = null;
	
	private int selectCar;
	
	private UILabel _scoreTimes;
	private UILabel _coinNum;
	private UILabel _score;
    private UILabel _distance;
    private UILabel _time;
    private UILabel _speedUnits;
    private UILabel _speedTens;
    private UILabel _speedHundred;
    private UILabel _test;
    private UILabel _highScoreLabel;
    private UILabel _achievementSignLabel;
    private Transform _achievementSign;
    
    public GameObject pause;
    
	private Transform _life;
	private UISlider leftAcc;
	private UISlider rightAcc;
	private Transform pointer;
	private UISprite magnet;
	private UISprite god;
    public UIButton brake;

    private int _timeNum;
    private int _lifeNum;
    private float _speedNum;
    private float _lifeDeltaW;

    private Transform leftButton, rightButton;

    void Start() {
        // LocalDB.Init runs first because the coin count and high score below are read from it.
        LocalDB.Init();
        instance = this;
        Transform t = transform;
        BLOOD_EFFECT = t.FindChild("BloodEffect").gameObject;
		brake = t.FindChild("BtnBrake").GetComponent<UIButton>();
		_life = t.FindChild("Life");
		// One fifth of the bar's starting width, so the full bar stands for five lives; see life.
		_lifeDeltaW = _life.localScale.x / 5f;
        _distance = t.FindChild("DistanceTxt").GetComponent<UILabel>();

        _score = t.FindChild("ScoreTxt").GetComponent<UILabel>();
        _coinNum = t.FindChild("CoinNumTxt").GetComponent<UILabel>();
        coinNum = LocalDB.gold;
        _time = t.FindChild("TimeTxt").GetComponent<UILabel>();
        _speedUnits = t.FindChild("SpeedTxtUnits").GetComponent<UILabel>();
        _speedTens = t.FindChild("SpeedTxtTens").GetComponent<UILabel>();
        _speedHundred = t.FindChild("SpeedTxtHundred").GetComponent<UILabel>();
		_highScoreLabel = t.FindChild("HighestScoreTxt").GetComponent<UILabel>();
        _achievementSignLabel = t.FindChild("AchievementCue/meter").GetComponent<UILabel>();
        _achievementSign = t.FindChild("AchievementCue");
        List<RankObj> rankObjs = LocalDB.rankList;
        // With an empty rank list the high score shows 0; otherwise it shows the score of the
        // first entry.
        if(rankObjs.Count == 0)
        {
            _highScoreLabel.text = "0";
        }else{
            _highScoreLabel.text = Convert.ToString(rankObjs[0].score);
        }

		_scoreTimes = t.FindChild("ScoreTimes").GetComponent<UILabel>();
		rightAcc = t.FindChild("RightAcc").GetComponent<UISlider>();
		leftAcc = t.FindChild("LeftAcc").GetComponent<UISlider>();
		nitrogenSlider = t.FindChild("NitrogenSlider").GetComponent<UISlider>();
		pointer = t.FindChild("Pointer");
		magnet = t.FindChild("IconMagnet").GetComponent<UISprite>();
		god = t.FindChild("IconSuper").GetComponent<UISprite>();
        leftButton = t.FindChild("leftButton");
        rightButton = t.FindChild("rightButton");
        pause = t.FindChild("PauseLabel").gameObject;
        
		Facade.Instance.RegisterMediator(new GameMediator());
	}
    void Update() {
        // Both Escape and Home send pauseGame.
        if (Input.GetKeyDown(KeyCode.Escape) || Input.GetKeyDown(KeyCode.Home))
        {
            Facade.Instance.SendNotification("pauseGame");
        }
    }
    
    /// <summary>
    /// Drops the cue from 1000 units above over 0.6 seconds with a bounce, then fades the label out
    /// over one second. It then hides the cue and moves it back above, ready for the next call.
    /// Alpha is set to 1 here because the fade leaves it at 0.
    /// </summary>
    public void ShowAchievementCue() {
         _achievementSign.gameObject.SetActiveRecursively(true);
         _achievementSignLabel.alpha = 1;
         _achievementSign.localPosition = new Vector3(0, 1000, 0);
         Go.to(_achievementSign, 0.6f, new GoTweenConfig().localPosition(new Vector3(0, 0,0)).setEaseType(GoEaseType.BounceOut).onComplete((c) => {
              /*打开关闭，隐藏*/
              Go.to(_achievementSignLabel,1f, new GoTweenConfig().floatProp("alpha", 0f).onComplete ((cc) => {
                   _achievementSign.gameObject.SetActiveRecursively(false);
                   _achievementSign.localPosition = new Vector3(0, 1000, 0);
              }));  
         }));
    }

    /// <summary>
    /// With resetAll false, time, score and distance are kept, while the power-up icons, blood
    /// effect, brake, speed and high score are reset.
    /// </summary>
    public void Reset(bool resetAll = true) {
        Global.isShowMagnet = false;
        magnet.gameObject.SetActiveRecursively(false);
        Global.isShowGod = false;
        god.gameObject.SetActiveRecursively(false);
        ShowBlood(0);
        if (resetAll) {
            this.time = 0;
            this.score = 0;
            this.distance = 0;
        }
        brakeEnabled = true;
        // Speed drops to 0 first, so the two-second tween always ramps up from a standstill to
        // Global.START_CAR_SPEED.z.
        speed = 0;
        List<RankObj> rankObjs = LocalDB.rankList;
        if(rankObjs.Count == 0)
            _highScoreLabel.text = "0";
        else
        {
            _highScoreLabel.text = Convert.ToString(rankObjs[0].score);
        }
        Go.to(this, 2f, new GoTweenConfig().floatProp("speed", Global.START_CAR_SPEED.z));
        // The multiplier is the car's base step plus its reinforcement. It is stored in
        // Global.m_scoreMultiFactor and shown through scoreTimes, which shows negatives as 0.
        int scoreMulti = Global.ORIGINAL_SCORE_MULTI_STEP_INT[LocalDB.selectCar] + LocalDB.reinforcedScore[LocalDB.selectCar];
        Global.m_scoreMultiFactor = scoreMulti; //obtain the scoreFactor
        scoreTimes = scoreMulti;
    }

    public void StartGame() {
        // Cached for the speed setter, which uses it to index Global.MAX_CAR_SPEED and
        // Global.SPEED_RATE; before the first StartGame it holds 0.
        selectCar = LocalDB.selectCar;
        brakeEnabled = true;
        // The on-screen steering buttons show only while gravity steering is off.
        leftButton.gameObject.SetActiveRecursively(!LocalDB.isGravitySensor);
        rightButton.gameObject.SetActiveRecursively(!LocalDB.isGravitySensor);
        Go.to(this, 2f, new GoTweenConfig().floatProp("speed", Global.START_CAR_SPEED.z));
    }
    /// <summary>
    /// A positive alpha shows the effect and gives every child sprite that alpha. Zero or less
    /// hides the effect, which is how Reset clears it.
    /// </summary>
    public void ShowBlood(float alpha = 1) {
        if (BLOOD_EFFECT == null) {
            return;
        }
        if (alpha > 0) {
            if (!BLOOD_EFFECT.active) {
                BLOOD_EFFECT.SetActiveRecursively(true);
            }
            var items = BLOOD_EFFECT.GetComponentsInChildren<UISprite>();
            foreach (var item in items) {
                item.alpha = alpha;
            }
        } else if (BLOOD_EFFECT.active) {
            BLOOD_EFFECT.SetActiveRecursively(false);
        }
    }
	/// <summary>
	/// Read back by parsing the label, so the label must hold an integer string.
	/// </summary>
	public int score {
		get {
			return int.Parse(_score.text);
		}
		set {
			_score.text = value.ToString();
		}
	}

    public int coinNum {
		get {
			return int.Parse(_coinNum.text);
		}
		set {
            _coinNum.text = value.ToString();
		}
	}
	public int scoreTimes {
		get {
			return int.Parse(_scoreTimes.text);
		}
		set {
			if (value < 0) {value = 0;}
			_scoreTimes.text = value.ToString();
		}
	}
	public int distance {
		get {
			return int.Parse(_distance.text);
		}
		set {
			_distance.text = value.ToString();
		}
	}
    
    public int highScore {
		get {
			return int.Parse(_highScoreLabel.text);
		}
		set {
			_highScoreLabel.text = value.ToString();
		}
	}
    
    public int achievementSignMeter {
		get {
			return int.Parse(_achievementSignLabel.text);
		}
		set {
			_achievementSignLabel.text = value.ToString();
		}
	}
	
	public float speed {
		get {
			return _speedNum;
		}
		set {
			// A repeated value is skipped, and a value above the car's maximum is capped before
			// anything is drawn.
			if (_speedNum == value || selectCar < 0) { return; }
			float speedMax = Global.MAX_CAR_SPEED[selectCar];
			_speedNum = value > speedMax ? speedMax : value;
			var deltaAngle = pointer.eulerAngles;
			// The needle angle falls from 90 degrees as speed rises, at the selected car's own
			// rate.
			deltaAngle.z = 90 - (_speedNum * Global.SPEED_RATE[selectCar]);
			pointer.eulerAngles = deltaAngle;
			// Splits the speed into three digit labels: 123.7 gives 3 units, 2 tens and 1 hundred.
			_speedUnits.text = ((int)(_speedNum % 10)).ToString();
			_speedTens.text = ((int)(_speedNum % 100f / 10)).ToString();
			_speedHundred.text = ((int)(_speedNum / 100f)).ToString();
			// Both sliders show how far speed is below the cap: 0 at top speed, 1 at a standstill.
			value = 1f - (_speedNum / speedMax);
			leftAcc.sliderValue = value;
			rightAcc.sliderValue = value;
		}
	}
	private float _nitrogenPercent;
	private UISlider nitrogenSlider;
	public float nitrogenPercent {
		get {
			return _nitrogenPercent;
		}
		set {
			if (_nitrogenPercent == value) {return;}
			_nitrogenPercent = value;
			// Shown at half scale, so a value of 2 fills the slider and 1 fills half of it.
			nitrogenSlider.sliderValue = value / 2f;
		}
	}
	
	public int time {
		get {
			return _timeNum;
		}
		set {
			if (_timeNum == value) {return;}
			_timeNum = value;
            // Only the integer is kept; timeStr returns the formatted label text.
            _time.text = TimeUtil.FormatMilliSecondsToString(_timeNum, 2); /* 显示2位衔接 */
		}
	}
    
    public string timeStr {
        get {
            return _time.text;
        }
    }

	public int life {
		get {
			return _lifeNum;
		}
		set {
			if (_lifeNum == value) {return;}
			// Clamped to 0 through 5. With a starting bar width of 200 each life is 40 wide, so 3
			// lives draw a bar 120 wide.
			_lifeNum = value > 5 ? 5 : (value < 0 ? 0 : value);			
			var oldV = _life.localScale;
			_life.localScale = new Vector3(_lifeNum * _lifeDeltaW, oldV.y, oldV.z);
		}
	}
	
	/// <summary>
	/// Chooses the action from the name of the collider that UICamera last hit.
	/// </summary>
	private void OnClick() {
		GameObject ui = UICamera.lastHit.collider.gameObject;
		switch (ui.name) {
			case "BtnBrake":
				Game.Instance.Brake();
				break;
            case "PauseLabel":
                // Hides the brake button and the pause label before pauseGame is sent.
                brake.gameObject.active = false;
                pause.active = false;
				Facade.Instance.SendNotification("pauseGame");
				break;
		}
	}
	/// <summary>
	/// Stops any running tween on the icon first; MakePixelPerfect then resets the size that a hide
	/// tween's growth to 1.2 left behind.
	/// </summary>
	public void ShowMagnet() {
		Transform trans = magnet.gameObject.transform;
		Go.killAllTweensWithTarget(trans);
        magnet.MakePixelPerfect();
		magnet.alpha = 1;
		magnet.gameObject.SetActiveRecursively(true);
		// Cleared only when a hide tween finishes.
		Global.isShowMagnet = true;
	}
	/// <summary>
	/// The icon grows to scale 1.2 over duration and is hidden only when that tween completes.
	/// </summary>
	public void HideMagnet(float duration) {
        Go.to(magnet.gameObject.transform, duration, new GoTweenConfig().scale(1.2f).onComplete((c) => {
            magnet.gameObject.SetActiveRecursively(false);
			Global.isShowMagnet = false;
        }));
	}

	public void ShowGod() {
        Go.killAllTweensWithTarget(god.gameObject.transform);
        god.MakePixelPerfect();
        god.alpha = 1;
        god.gameObject.SetActiveRecursively(true);
        Global.isShowGod = true;
	}
    /// <summary>
    /// Works like HideMagnet for the god icon, then calls callback, which may be null.
    /// </summary>
    public void HideGod(float duration, IceDelegates.VOID_NON_PARAMS_FUNC callback) {
        Go.to(god.gameObject.transform, duration, new GoTweenConfig().scale(1.2f).onComplete((c) => {
            god.gameObject.SetActiveRecursively(false);
            Global.isShowGod = false;
            if (callback != null) {
                callback();
            }
        }));
    }

    /// <summary>
    /// Write-only: switches the brake's BoxCollider on or off at once and fades its sprite to full
    /// or zero alpha over 0.3 seconds, so a disabled brake cannot be clicked while it fades.
    /// </summary>
    public bool brakeEnabled {
        set {
            BoxCollider box = brake.GetComponent<BoxCollider>();
            box.enabled = value;
            UISprite sp = brake.GetComponentInChildren<UISprite>();
            Go.to(sp, 0.3f, new GoTweenConfig().floatProp("alpha", value ? 1 : 0));
        }
    }
}
