/*
 * Drives the Game level through Host's text commands the way a player would, and checks each job:
 * the countdown, steering, braking, traffic, the police car, coins, the HUD, pausing and game
 * over. Each test starts from GameTest's fresh launch state and reaches the level through
 * EnterGame or Ride. It then alternates Do command lists and Host.Frames steps with asserts on
 * scene objects found by hierarchy path. Game, GameUI, LocalDB and Global hold static state, so a
 * test sets such a field before the frames that read it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Game level's jobs, run as the player runs them.</summary>
public class GameJobsTests : GameTest
{
    /// <summary>
    /// Read on each access, so it gives whatever Game.mycar_transform holds at that moment.
    /// </summary>
    private static Transform Moto { get { return Game.mycar_transform; } }

    [Fact]
    public void Start_loads_the_selected_moto_and_the_ground_then_a_tap_counts_down_into_the_run()
    {
        // The selection is written before ResetLocalDB drops LocalDB's cached fields, so the level
        // has to read car 1 back from stored data, as a relaunch would.
        LocalDB.unlockCar = 3;
        LocalDB.selectCar = 1;
        ResetLocalDB();
        EnterGame();
        Assert.NotNull(GameObject.Find("mycar"));
        Assert.Equal(Global.MAX_CAR_SPEED[1], Game.maxSpeed);
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(SceneObject)).Length);
        Assert.True(Shown(DLG + "CountDown/Hint"));
        Do("tap", "wait 1");
        // One second after the tap the display shows either 3 or 2, depending on where the frames
        // fall.
        Assert.True(Shown(DLG + "CountDown/Num3") || Shown(DLG + "CountDown/Num2"));
        Do("wait 3");
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        Assert.NotEqual("0", Text(HUD + "TimeTxt"));
        Assert.True(Get<AudioSource>("/SoundManager/Music/bgm").isPlaying);
        // An unknown prefab name gives null and a log message rather than an exception.
        Assert.Null(GameScene.LoadGameObject("NoSuchPrefab"));
        Assert.Contains(logs, l => l.StartsWith("The gameObject NoSuchPrefab doesn't exist"));
    }

    [Fact]
    public void Ride_steers_by_buttons_or_tilt_speeds_up_while_held_recycles_the_ground_and_crashes_past_the_edge()
    {
        LocalDB.isGravitySensor = false;
        Ride();
        Do("hold leftButton", "wait 0.5", "release");
        Assert.True(Moto.position.x < -1);
        // eulerAngles reports 0 to 360, so a lean to the left shows up between 180 and 360.
        Assert.InRange(Moto.eulerAngles.z, 180, 360);
        Do("hold rightButton", "wait 0.5", "release");
        Assert.Equal(0f, Moto.position.x, 0);
        Assert.InRange(Moto.eulerAngles.z, 0, 180);
        // This is the furthest ground piece before riding on, so a later check can tell whether
        // the pieces left behind were moved ahead of it.
        float groundAhead = UnityEngine.Object.FindObjectsOfType(typeof(SceneObject)).Max(s => ((SceneObject)s).transform.position.z);
        Do("hold", "wait 4");
        // After four seconds of holding, the speed is capped at the first car's top speed, and the
        // three digit labels together read 120.
        Assert.Equal(Global.MAX_CAR_SPEED[0], Speed);
        Assert.Equal("120", Text(HUD + "SpeedTxtHundred") + Text(HUD + "SpeedTxtTens") + Text(HUD + "SpeedTxtUnits"));
        // The needle angle is 90 minus speed times SPEED_RATE[0]. That value is negative, so
        // eulerAngles reports it plus 360, compared to one decimal.
        Assert.Equal(90 - 120 * Global.SPEED_RATE[0] + 360, GameObject.Find(HUD + "Pointer").transform.eulerAngles.z, 1);
        Assert.True(Get<AudioSource>("/SoundManager/Sound/run").isPlaying);
        Do("release", "wait 4");
        Assert.Equal(Global.START_CAR_SPEED.z, Speed);
        Assert.False(Get<AudioSource>("/SoundManager/Sound/run").isPlaying);
        // Every ground piece now lies at or beyond the earlier furthest one.
        Assert.True(UnityEngine.Object.FindObjectsOfType(typeof(SceneObject)).Min(s => ((SceneObject)s).transform.position.z) >= groundAhead);
        LocalDB.isGravitySensor = true;
        Do("tilt 0.1", "wait 0.2");
        Assert.True(Moto.position.x > 0.5f);
        // This allows at most 100 frames for the moto to pass x 6.5, where the blood effect shows.
        for (int i = 0; i < 100 && Moto.position.x < 6.5f; i++) Host.Frames(1);
        Assert.True(Shown(HUD + "BloodEffect"));
        Do("tilt 1", "wait 0.3");
        Assert.Equal(0, GameUI.instance.life);
    }

    [Fact]
    public void Brake_slows_the_moto_disables_itself_for_five_seconds_and_the_speed_recovers()
    {
        Ride();
        Do("tap BtnBrake", "wait 0.5");
        Assert.True(Speed < Global.START_CAR_SPEED.z * 0.5f);
        // While the brake is disabled its button is gone, so Host.Run answers with a message
        // starting "no button" instead of an empty string.
        Assert.StartsWith("no button", Host.Run("tap BtnBrake"));
        Do("wait 4.5");
        Assert.Equal(Global.START_CAR_SPEED.z, Speed);
        Assert.Equal(string.Empty, Host.Run("tap BtnBrake"));
        Do("wait 0.5");
        Assert.True(Speed < Global.START_CAR_SPEED.z * 0.5f);
    }

    [Fact]
    public void Traffic_appears_ahead_in_the_lanes_and_hitting_a_car_costs_a_life()
    {
        Ride(true);
        List<GameObject> cars = new List<GameObject>();
        // Up to 300 frames, collecting BoxColliders on objects named Car* ahead of the moto, until
        // at least one appears.
        for (int i = 0; i < 300 && cars.Count == 0; i++)
        {
            Host.Frames(1);
            cars = UnityEngine.Object.FindObjectsOfType(typeof(BoxCollider)).Select(c => ((Component)c).gameObject)
                .Where(g => g.name.StartsWith("Car") && g.transform.position.z > Moto.position.z).ToList();
        }
        Assert.NotEmpty(cars);
        Assert.Contains(cars[0].transform.position.x, Global.RANDOM_OBJ_POSX);
        // Placing the car one unit in front of the moto makes the next frame register the hit.
        cars[0].transform.position = Moto.position + new Vector3(0, 0, 1);
        Host.Frames(1);
        Assert.Equal(Game.ST_AFTER_COLLIDE, Game.Instance.state);
        Assert.Equal(0, GameUI.instance.life);
    }

    [Fact]
    public void Police_car_appears_chases_and_then_overtakes_or_gives_up()
    {
        Ride(true);
        // Every police state seen while the police car is active, collected until an overtake or
        // give-up appears or 3000 frames pass.
        HashSet<byte> states = new HashSet<byte>();
        for (int i = 0; i < 3000 && !(states.Contains(PoliceCar.ST_OVERTAKE) || states.Contains(PoliceCar.ST_GIVEUP)); i++)
        {
            Global.isShowGod = true;
            Host.Frames(1);
            if (Game.Instance.police.active) states.Add(Game.Instance.police.state);
        }
        Assert.Contains(PoliceCar.ST_CHASE, states);
        Assert.True(states.Contains(PoliceCar.ST_OVERTAKE) || states.Contains(PoliceCar.ST_GIVEUP));
    }

    [Fact]
    public void Coins_ahead_are_picked_up_for_five_gold_with_the_coin_effect()
    {
        Ride();
        // Clearing the road items leaves the coin as the only item. It is placed 10 units ahead
        // and added to list_items by hand so the scene tracks it.
        GameScene.Instance.ClearRoadItem();
        Item coin = Item.CreateInstance(0, Moto.position + new Vector3(0, 0, 10));
        GameScene.Instance.list_items.Add(coin);
        int gold = LocalDB.gold;
        for (int i = 0; i < 30 && LocalDB.gold == gold; i++) Host.Frames(1);
        Assert.Equal(gold + 5, LocalDB.gold);
        Assert.NotNull(GameObject.Find("E_COIN(Clone)"));
        Assert.DoesNotContain(coin, GameScene.Instance.list_items);
        Do("wait 0.5");
        Assert.Equal((gold + 5).ToString(), Text(HUD + "CoinNumTxt"));
    }

    [Fact]
    public void Hud_counts_distance_score_and_time_and_cues_the_achievement_at_a_thousand_metres()
    {
        Ride();
        Do("wait 2");
        Assert.True(Hud("DistanceTxt") > 0);
        int slow = Hud("ScoreTxt") - Hud("DistanceTxt");
        Do("hold", "wait 4");
        Assert.True(Hud("ScoreTimes") > 1);
        Assert.True(Hud("ScoreTxt") - Hud("DistanceTxt") > slow);
        Do("release");
        // The distance is set to 995 directly, so the 1000 metre mark is passed within half a
        // second.
        Global.m_distance = 995;
        Do("wait 0.5");
        Assert.True(Shown(HUD + "AchievementCue"));
        Assert.Equal("1000", Text(HUD + "AchievementCue/meter"));
        Do("wait 1");
        Assert.InRange(Get<UILabel>(HUD + "AchievementCue/meter").alpha, 0.01f, 0.99f);
        Assert.Equal(1, LocalDB.achievementsStatusList.Find(a => a.name == "1000meter").status);
        Assert.Matches(@"^00:\d\d\.\d\d$", Text(HUD + "TimeTxt"));
    }

    [Fact]
    public void Pause_stops_the_run_continue_resumes_restart_starts_over_and_menu_goes_back()
    {
        Ride();
        Do("tap PauseLabel", "wait 0.5");
        Assert.True(Shown(DLG + "DlgPause"));
        // The distance stays frozen while the pause dialog shows and grows again after Continue.
        int distance = Hud("DistanceTxt");
        Do("wait 1");
        Assert.Equal(distance, Hud("DistanceTxt"));
        Do("tap Continue", "wait 1");
        Assert.False(Shown(DLG + "DlgPause"));
        Assert.True(Hud("DistanceTxt") > distance);
        Do("key Escape", "wait 0.5", "tap Restart", "wait 0.5");
        Assert.Equal(0, Hud("DistanceTxt"));
        Assert.True(Shown(DLG + "CountDown"));
        Do("key Escape", "wait 0.5", "tap Menu", "wait 1");
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.True(Shown(MAIN + "MainDlg"));
    }

    [Fact]
    public void Game_over_shows_the_run_marks_a_record_submits_the_score_and_offers_options_and_restart()
    {
        // One entry, Best with score 5, is stored before the run; ResetLocalDB makes LocalDB read
        // it back from PlayerPrefs.
        LocalDB.addScore("Best", 5, "00:01");
        ResetLocalDB();
        Ride();
        Do("tilt 1", "wait 3");
        Assert.True(Shown(DLG + "DlgOver"));
        string high = DLG + "DlgOver/Panel/HighScore/";
        Assert.Equal(GameUI.instance.distance.ToString(), Text(high + "Distance"));
        Assert.Equal(GameUI.instance.score.ToString(), Text(high + "Score"));
        Assert.Equal(GameUI.instance.timeStr, Text(high + "Time"));
        Assert.Equal(1, Get<UISpriteAnimation>(high + "Record").frame);
        // With the name field left at ENTER_NAME, Submit stores the entry as Player1 at the head
        // of the rank list.
        Do("set SubmitText ENTER_NAME", "tap Submit");
        Assert.Equal("Player1", LocalDB.rankList[0].name);
        Assert.Equal(GameUI.instance.score, LocalDB.rankList[0].score);
        Do("tap Option", "wait 0.5");
        Assert.True(Shown(DLG + "OptionDlg"));
        Do("tap backBtn", "wait 0.5");
        Assert.True(Shown(DLG + "DlgOver"));
        Do("tap Restart", "wait 0.5");
        Assert.True(Shown(DLG + "CountDown"));
        Assert.Equal(Game.ST_COUNTDOWN, Game.Instance.state);
        // The restarted run ends within seven seconds of the tap, and its Submit adds a second
        // Player1 entry beside Best.
        Do("tap", "wait 7", "tap Submit");
        Assert.Equal(new[] { "Player1", "Player1" }, LocalDB.rankList.Where(r => r.name != "Best").Select(r => r.name));
    }
}
