/*
 * Keeps the game's persistent settings and progress in PlayerPrefs under fixed string keys. Most
 * properties read or write PlayerPrefs directly on every access. The rank list, the achievement
 * list and the selected car are cached in static fields. The two lists load lazily from stored
 * JSON, and the achievement list falls back to a JSON resource when nothing is stored. Init must
 * run before selectCar and the reinforced arrays hold stored values, and save flushes PlayerPrefs
 * to disk.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using IceEngine.Json;
using IceEngine;

/// <summary>
/// 可公开 本地数据
/// </summary>
public sealed class LocalDB {

	/// <summary>
	/// 是否关闭声音 默认关闭为1 开启为0
	/// </summary>
	private const string SOUND_OFF = "com.pelrevik.DeathMoto.soundOff";
	
	/// <summary>
	/// 游戏中排行榜
	/// </summary>
	private const string RANK_LIST = "com.pelrevik.DeathMoto.ranklist";
	
	/// <summary>
	/// 当前选择的车型
	/// </summary>
	private const string SELECT_CAR = "com.pelrevik.DeathMoto.selectCar";
	
	/// <summary>
	/// 车型解锁的状态
	/// </summary>
	private const string UNLOCK_CAR = "com.pelrevik.DeathMoto.unlockCar";
	/// <summary>
	/// Base keys for per-car upgrade levels; the car index is appended, so car 2 uses the base key
	/// followed by "2".
	/// </summary>
	private const string REINFORCED_LIFE_CAR = "com.pelrevik.DeathMoto.reinforcedCarLife";
	private const string REINFORCED_SPEED_CAR = "com.pelrevik.DeathMoto.reinforcedCarSpeed";
	private const string REINFORCED_SCORE_CAR = "com.pelrevik.DeathMoto.reinforcedCarScore";
	
	/// <summary>
	/// 金币数量
	/// </summary>
	private const string GOLD = "com.pelrevik.DeathMoto.gold";
	
	private const string GRAVITY_SENSOR = "com.pelrevik.DeathMoto.gravitySensor";
	private const string IS_GRAVITY_SENSOR = "com.pelrevik.DeathMoto.isGravitySensor";
	private const string MUSIC_VOLUME = "com.pelrevik.DeathMoto.musicVolume";
	private const string SOUND_VOLUME = "com.pelrevik.DeathMoto.soundVolume";
	private const string IS_BUTTON_CONTROL = "com.pelrevik.DeathMoto.buttonControl";
	
	/// <summary>
	/// 获得成就的状态
	/// </summary>
	private const string ACHIEVEMENT_STATUS = "com.pelrevik.DeathMoto.achievementStatus";
	
	
	
	/// <summary>
	/// Holds the TextAsset most recently loaded by CreateAchievementStatusFromTxt.
	/// </summary>
	private static TextAsset asset;
	private static StreamWriter writer;
	

	
	private LocalDB() {
		
	}

	/// <summary>
	/// 游戏中排行榜
	/// </summary>
	private static List<RankObj> _rankList = null;
	
	
	/// <summary>
	/// 获得成就的状态
	/// </summary>
	private static List<AchievementStatusObj> _achievementsStatusList = null;

	/// <summary>
	/// 当前选择的车型
	/// </summary>
	private static int _selectCar = -1;

	
	/// <summary>
	/// Makes Init run its body only once per process.
	/// </summary>
	private static bool _hasInit = false;
	
	/// <summary>
	/// Resources path of the JSON file with the default achievement list, used when PlayerPrefs
	/// holds none.
	/// </summary>
	public static string FileName = "achievement";
	
	/// <summary>
	/// 通过文件获取成就的状态
	/// </summary>
	private static void CreateAchievementStatusFromTxt(string fileName)
	{
		// Reads the static FileName field, not the fileName parameter; the callers in this class
		// pass FileName, so the two match.
		asset = Resources.Load (FileName) as TextAsset;
		_achievementsStatusList = JSON.Instance.ToObject<List<AchievementStatusObj>> (asset.text);
	}

	/// <summary>
	/// Clear All SaveData
	/// </summary>
	public static void Clear() {
		// Removes every PlayerPrefs key, but the cached rank list, achievement list and _selectCar
		// stay in memory until the process restarts.
		PlayerPrefs.DeleteAll ();
	}
	
	/// <summary>
	/// 获得成就阁子的状态
	/// </summary>
	public static int hasNewAchievements {
		// Loads the achievement list the same way achievementsStatusList does, then returns how
		// many entries have the unlocked status rather than a yes or no.
		get {
			int count = 0;
			if(_achievementsStatusList==null){
				
				string achievementsStatus = PlayerPrefs.GetString (ACHIEVEMENT_STATUS, null);
				if (achievementsStatus == null || achievementsStatus == string.Empty) {
					CreateAchievementStatusFromTxt (FileName);
				} else {
					_achievementsStatusList = JSON.Instance.ToObject<List<AchievementStatusObj>> (achievementsStatus);
				}
				
			}
			
			foreach (AchievementStatusObj obj in _achievementsStatusList) {
				
				if (obj.status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT) {
					count++;
				}
				
			}
			
			return count;
		}
	}
	
	/**
	 * 初始化
	 */
	public static void Init() {

		if(_hasInit){
			return;
		}
		// Requests an interstitial ad for the game-start position before any data is loaded.
		TaltetixFacade.Instance.ShowAd(AD_MODE.INTERSTITIAL, AD_POS.GAME_START);

		Debug.LogWarning("AD_MODE.INTERSTITIAL, AD_POS.GAME_START");
		_hasInit = true;

		// Reading the properties forces the lazy loads, so both caches are filled from PlayerPrefs
		// or the default resource.
		_rankList = rankList;

		_achievementsStatusList = achievementsStatusList;

		_achievementsStatusList.Sort (_compareTo);

		// Writing the sorted list back stores the resource defaults on first run, and save flushes
		// them to disk at once.
		PlayerPrefs.SetString (ACHIEVEMENT_STATUS, JSON.Instance.ToJSON (achievementsStatusList));

		LocalDB.save ();


		// Writing the current value back creates the key with its default of 0 if it did not exist
		// yet.
		soundOff = soundOff;

		_selectCar = PlayerPrefs.GetInt (SELECT_CAR, 0);

		// Falls back to car 0 when the stored car's bit is clear in the unlock mask, e.g. mask
		// 0x01 and stored car 2 give (1<<2)&1 = 0, so car 0 is selected.
		_selectCar = (((1 << _selectCar) & LocalDB.unlockCar) == 0) ? 0 : _selectCar;

		// Loads the upgrade level of each of the 5 cars, defaulting to 0 when a key is absent.
		for(int i = reinforcedLife.Length-1;i >= 0;i--)
			reinforcedLife[i] = PlayerPrefs.GetInt (REINFORCED_LIFE_CAR+i, 0);
		for(int i = reinforcedSpeed.Length-1;i >= 0;i--)
			reinforcedSpeed[i] = PlayerPrefs.GetInt (REINFORCED_SPEED_CAR+i, 0);
		for(int i = reinforcedScore.Length-1;i >= 0;i--)
			reinforcedScore[i] = PlayerPrefs.GetInt (REINFORCED_SCORE_CAR+i, 0);

	}
	
	/// <summary>
	/// 获得成就的状态
	/// </summary>
	public static List<AchievementStatusObj> achievementsStatusList {
		// A missing or empty stored string loads the defaults from the resource file; otherwise
		// the stored JSON is parsed once and cached.
		get {
			if(_achievementsStatusList == null){
				string achievementsStatus = PlayerPrefs.GetString (ACHIEVEMENT_STATUS, null);
				if (achievementsStatus == null || achievementsStatus == string.Empty) {
					CreateAchievementStatusFromTxt (FileName);
				} else {
					_achievementsStatusList = JSON.Instance.ToObject<List<AchievementStatusObj>>(achievementsStatus);
				}
			}
			return _achievementsStatusList;
		}
	}
	
	/// <summary>
	/// Starts as an empty list when nothing is stored, so addScore can always append to it.
	/// </summary>
	public static List<RankObj> rankList {
		get {
			if (_rankList == null) {
				string rankListGet = PlayerPrefs.GetString (RANK_LIST, null);
				if (rankListGet == null || rankListGet == string.Empty) {
					_rankList = new List<RankObj>();
				} else {
					_rankList = JSON.Instance.ToObject<List<RankObj>>(rankListGet);
				}
			}
			return _rankList;
		}
	}
	
	public static bool soundOff {
		// Any stored value above 0 means the sound is off.
		get{ return PlayerPrefs.GetInt(SOUND_OFF, 0) > 0;}
		set{ PlayerPrefs.SetInt(SOUND_OFF, value ? 1 : 0);}
	}
	
	/// <summary>
	/// 完成某项成就
	/// </summary>
	/// <param name="pname">Pname.</param>
	/// <param name="status">Status.</param>
	public static void saveAchievement(string pname, int status) {
		// The name must exist in the list; an index of -1 would make the next line throw.
		int index = achievementsStatusList.FindLastIndex((AchievementStatusObj p) => {
			return p.name.Equals(pname);
		});
		
		// A status only ever rises: with stored status 2, a call with 1 or 2 returns without
		// change.
		if (achievementsStatusList[index].status == status || achievementsStatusList[index].status > status) {
			return;
		}
		
		achievementsStatusList[index].status = status;
		
		// Re-sorts so unlocked entries move to the front, then stores the JSON without calling
		// save.
		achievementsStatusList.Sort (_compareTo);
		
		PlayerPrefs.SetString (ACHIEVEMENT_STATUS, JSON.Instance.ToJSON(achievementsStatusList));
		
	}
	
	/// <summary>
	/// 增加游戏中的分数
	/// </summary>
	/// <param name="pname">Pname.</param>
	/// <param name="score">Score.</param>
	/// <param name="time">Time.</param>
	public static void addScore(string pname, int score, string time) {
		// Appends the entry, sorts by score from high to low and keeps only the top 20 entries.
		RankObj obj = new RankObj();
		obj.name = pname;
		obj.score = score;
		obj.time = time;
		rankList.Add(obj);

		rankList.Sort (_compareTo);
		
		// With 23 entries the index is 3, so RemoveRange(20, 3) drops positions 20 to 22, the
		// lowest scores.
		int index = rankList.Count - 20;
		if (index > 0) {
			rankList.RemoveRange(20, index);
		}

		PlayerPrefs.SetString (RANK_LIST, JSON.Instance.ToJSON(rankList));

		Debug.Log (PlayerPrefs.GetString (RANK_LIST));

	}
	
	/// <summary>
	/// 排行榜中的相互比较
	/// </summary>
	/// <returns>The to.</returns>
	/// <param name="obj1">Obj1.</param>
	/// <param name="obj2">Obj2.</param>
	private static int _compareTo (RankObj obj1, RankObj obj2) {
		// Higher scores sort first; equal scores compare as 0, and List.Sort is not stable, so
		// tied entries may change order.
		return obj1.score > obj2.score ? -1 : (obj1.score == obj2.score ? 0 : 1);
	}
	

	/// <summary>
	/// 成就完成状态排序
	/// </summary>
	/// <returns>The to.</returns>
	/// <param name="obj1">Obj1.</param>
	/// <param name="obj2">Obj2.</param>
	private static int _compareTo(AchievementStatusObj obj1, AchievementStatusObj obj2) {
		// Puts unlocked entries before all others; inside each group the order follows ascending
		// index.
		if (obj1.status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT && obj2.status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT) {
			if (obj1.index < obj2.index) {
				return -1;
			} else if (obj1.index > obj2.index) {
				return 1;
			} else {
				return 0;
			}
		} else if (obj1.status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT) {
			return -1;
		} else if (obj2.status == (int)Achievement_S.UNLOCKED_ACHIEVEMENT) {
			return 1;
		} else {
			if (obj1.index < obj2.index) {
				return -1;
			} else if (obj1.index > obj2.index) {
				return 1;
			} else {
				return 0;
			}
		}
		
	}
	
	/// <summary>
	/// 保存最终选择的车型
	/// </summary>
	public static int selectCar {
		get {
			return _selectCar;
		}
		
		// Updates the cache and PlayerPrefs together, with no check against the unlock mask.
		set {
			_selectCar = value;
			
			PlayerPrefs.SetInt(SELECT_CAR, value);
		}
		
	}
	
	/// <summary>
	/// 更新车型的解锁状态
	/// </summary>
	public static byte unlockCar {
		get {
			// Bitmask where bit n set means car n is unlocked; the default 0x0001 unlocks only car
			// 0, and the byte cast keeps only the low 8 bits.
			return (byte)PlayerPrefs.GetInt(UNLOCK_CAR, 0x0001);
		}

		set {
			PlayerPrefs.SetInt (UNLOCK_CAR, value);
		}
	}

	/// <summary>
	/// Indexed by car, 5 entries each; an idx outside 0 to 4 throws in the reinforce methods.
	/// </summary>
	public static int[] reinforcedLife = new int[5];
	
	public static int[] reinforcedSpeed = new int[5];
	
	public static int[] reinforcedScore = new int[5];
	
	/// <summary>
	/// Updates the in-memory array and PlayerPrefs together so both stay equal.
	/// </summary>
	public static void reinforcedCarLife(int idx, int level) {
		reinforcedLife[idx] = level;
		PlayerPrefs.SetInt (REINFORCED_LIFE_CAR+idx, level);
	}
	
	public static void reinforcedCarSpeed(int idx, int level) {
		reinforcedSpeed[idx] = level;
		PlayerPrefs.SetInt (REINFORCED_SPEED_CAR+idx, level);
	}
	
	public static void reinforcedCarScore(int idx, int level) {
		reinforcedScore[idx] = level;
		PlayerPrefs.SetInt (REINFORCED_SCORE_CAR+idx, level);
	}
	
	public static int gold {
		// Stored as gold plus the offset: setting 100 stores -6490418, and reading subtracts the
		// offset back to 100; an absent key reads as 0.
		get{ return PlayerPrefs.GetInt(GOLD, -6490518) - -6490518;}
		set{ PlayerPrefs.SetInt(GOLD, value + -6490518);}
	}
	
	/**
	 * 重力感测灵敏度
	 */
	public static float gravitySensor {
		get{return PlayerPrefs.GetFloat(GRAVITY_SENSOR, 0.5f);}
		set{PlayerPrefs.SetFloat (GRAVITY_SENSOR, value);}
	}
	
	/**
	 * 重力感测灵敏度是否开启
	 */
	public static bool isGravitySensor {
		// Tilt control counts as enabled unless 0 has been stored.
		get{return PlayerPrefs.GetInt(IS_GRAVITY_SENSOR, 1) == 1;}
		set{if (value) {
				PlayerPrefs.SetInt(IS_GRAVITY_SENSOR, 1);
			}
			else {
				PlayerPrefs.SetInt(IS_GRAVITY_SENSOR, 0);
			}
		}
	}
	
	public static float soundVolume {
		get{return PlayerPrefs.GetFloat(SOUND_VOLUME, 0.5f);}
		set{PlayerPrefs.SetFloat(SOUND_VOLUME, value);}
	}
	
	public static float musicVolume {
		get{return PlayerPrefs.GetFloat(MUSIC_VOLUME, 0.5f);}
		set{PlayerPrefs.SetFloat (MUSIC_VOLUME, value);}
	}

	
	/**
	 * save local data
	 */
	public static void save() {
		// PlayerPrefs.Save writes the pending changes to disk; the setters above do not call it.
		PlayerPrefs.Save ();
	}

	private const string LAST_GAME_DAY = "com.pelrevik.DeathMoto.lastGameDay";
	private const string START_GAME_SECOND = "com.pelrevik.DeathMoto.startGameSecond";

	private const string REWARD_STATE = "com.pelrevik.DeathMoto.rewardState";
	private const string REWARD_LEVEL = "com.pelrevik.DeathMoto.rewardLevel";
	private const string REWARD_COUNT = "com.pelrevik.DeathMoto.rewardCount";


	public static int lastGameDay {
		// Reads -1 when no day has been stored yet.
		get{return PlayerPrefs.GetInt(LAST_GAME_DAY, -1);}
		set{PlayerPrefs.SetInt(LAST_GAME_DAY, value);}
	}
	
	public static int gameStartSecond {
		get{return PlayerPrefs.GetInt(START_GAME_SECOND, 0);}
		set{PlayerPrefs.SetInt(START_GAME_SECOND, value);}
	}

	/// <summary>
	/// Each reward value reads 0 until it is first set.
	/// </summary>
	public static int rewardState {
		get{return PlayerPrefs.GetInt(REWARD_STATE, 0);}
		set{PlayerPrefs.SetInt(REWARD_STATE, value);}
	}

	public static int rewardLevel {
		get{return PlayerPrefs.GetInt(REWARD_LEVEL, 0);}
		set{PlayerPrefs.SetInt(REWARD_LEVEL, value);}
	}

	public static int rewardCount {
		get{return PlayerPrefs.GetInt(REWARD_COUNT, 0);}
		set{PlayerPrefs.SetInt(REWARD_COUNT, value);}
	}
}

/// <summary>
/// Serialized to and from JSON as one entry of the rank list; score is the sort key.
/// </summary>
[System.Serializable]
public class RankObj {
	/// <summary>
	/// Gets or sets the name.
	/// </summary>
	/// <value>The name.</value>
	public string name { get; set; }
	/// <summary>
	/// Gets or sets the score.
	/// </summary>
	/// <value>The score.</value>
	public int score { get; set; }
	/// <summary>
	/// Gets or sets the time.
	/// </summary>
	/// <value>The time.</value>
	public string time { get; set; }
}

/// <summary>
/// 成就状态
/// </summary>
/// <date>2014-02-28</date>
[System.Serializable] 
public class AchievementStatusObj {
	public string name { get; set; }
	/// <summary>
	/// Compared against Achievement_S.UNLOCKED_ACHIEVEMENT for sorting and counting, and
	/// saveAchievement only ever raises it.
	/// </summary>
	public int status { get; set; }
	/// <summary>
	/// Secondary sort key, ascending inside the unlocked and the other groups.
	/// </summary>
	public int index { get; set; }
	public int meter { get; set; }
	public int gold { get; set; }
	public string introduction { get; set; }
}
