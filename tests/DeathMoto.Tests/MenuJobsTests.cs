/*
 * Drives the Menu level the way a player does: each test seeds LocalDB or PlayerPrefs, calls
 * Launch, sends command strings such as tap, set, key, drag and wait through Do, then checks
 * widgets by path under MAIN or POPUP, LocalDB values, Application's recorded URLs and quit flag,
 * and the log lines. Values saved before ResetLocalDB are the ones the launched game is expected
 * to read back. Host.Run is used instead of Do where a command must fail, so its "no button" reply
 * can be checked.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The Menu level's jobs, run as the player runs them.</summary>
public class MenuJobsTests : GameTest
{
    /// <summary>
    /// Both the rate dialog and the quit dialog are expected to open exactly this URL, once.
    /// </summary>
    private const string STORE = "http://play.google.com/store/apps/details?id=com.pelrevik.DeathMoto";

    [Fact]
    public void Main_menu_slides_its_buttons_in_pulses_play_and_badges_unclaimed_achievements()
    {
        // Statuses 1, 2, 1: two unlocked but unclaimed achievements and one already received, so
        // the badge is expected to read "2".
        LocalDB.saveAchievement("1000meter", 1);
        LocalDB.saveAchievement("2000meter", 2);
        LocalDB.saveAchievement("3000meter", 1);
        ResetLocalDB();
        Launch();
        Transform play = GameObject.Find(MAIN + "MainDlg/play").transform;
        // Buttons start off-screen to the right (x > 1000) and have slid to x 0 after one second.
        Assert.True(play.localPosition.x > 1000);
        Do("wait 1");
        Assert.Equal(0f, play.localPosition.x, 3);
        // A scale other than 1 after the slide shows the play button's pulse is running.
        Assert.NotEqual(1f, play.localScale.x);
        Assert.Equal("2", Text(MAIN + "MainDlg/achievement/sign/Number"));
    }

    [Fact]
    public void Help_opens_and_back_returns_to_the_menu()
    {
        Launch();
        Do("tap help");
        Assert.True(Shown(MAIN + "HelpDlg"));
        Assert.False(Shown(MAIN + "MainDlg"));
        Do("tap backBtn");
        Assert.True(Shown(MAIN + "MainDlg"));
        Assert.False(Shown(MAIN + "HelpDlg"));
    }

    [Fact]
    public void Ranks_list_the_best_twenty_best_first()
    {
        // 25 players with scores 0 to 240 in steps of 10; the time ends in i % 10, so P24 gets
        // "00:14".
        for (int i = 0; i < 25; i++) LocalDB.addScore("P" + i, i * 10, "00:1" + i % 10);
        ResetLocalDB();
        Launch();
        Do("tap rank");
        string item = MAIN + "RankDlg/DragPanel/ItemLayer/Item";
        // Best first: P24 with 240 is row 0. Row 19 is P5 with 50 and rank "20"; P0 to P4 fall
        // off.
        Assert.Equal(new[] { "1", "P24", "240", "00:14" }, new[] { "idx", "namefield", "score", "time" }.Select(f => Text(item + "0/" + f)));
        Assert.Equal("20", Text(item + "19/idx"));
        Assert.Equal("50", Text(item + "19/score"));
        Transform panel = GameObject.Find(MAIN + "RankDlg/DragPanel").transform;
        Vector4 clip = panel.GetComponent<UIPanel>().clipRange;
        // Item height relative to the clip centre; clip holds the values read before any drag.
        Func<int, float> y = i => GameObject.Find(item + i).transform.position.y - panel.position.y - clip.y;
        // Row 0 starts at the top edge of the clip, half its height above the centre.
        Assert.Equal(clip.w / 2, y(0), 2);
        Do("drag DragPanel 300", "wait 2");
        // After the drag settles, the last row is visible and row 12 is at the top, so the list
        // has scrolled by twelve rows.
        Assert.InRange(y(19), -clip.w / 2, clip.w / 2);
        Assert.Equal(clip.w / 2, y(12), 2);
        Do("tap backBtn");
        Assert.True(Shown(MAIN + "MainDlg"));
    }

    [Fact]
    public void Options_store_the_controls_and_volumes_and_turn_a_silent_channel_off()
    {
        Launch();
        // The gravity checkbox and the button control exclude each other: setting one flips the
        // other and LocalDB.isGravitySensor follows the checkbox.
        Do("tap option", "set Checkbox false");
        Assert.False(LocalDB.isGravitySensor);
        Assert.True(Get<UICheckbox>(MAIN + "OptionDlg/DragPanel/Button").isChecked);
        Do("set Checkbox true");
        Assert.True(LocalDB.isGravitySensor);
        Assert.False(Get<UICheckbox>(MAIN + "OptionDlg/DragPanel/Button").isChecked);
        Do("set Button true");
        Assert.False(LocalDB.isGravitySensor);
        Assert.False(Get<UICheckbox>(MAIN + "OptionDlg/DragPanel/ItemLayer/GravitySensor/Checkbox").isChecked);
        Do("set GravitySensor 0.5", "set SoundVolume 0.3", "set MusicVolume 0");
        // The slider value 0.5 is expected to give a scale of 0.2.
        Assert.Equal(0.2f, Game.gravitySensorScale, 4);
        Assert.Equal(0.3f, LocalDB.soundVolume);
        Assert.Equal(0f, LocalDB.musicVolume);
        // The click source takes the stored sound volume at once.
        Assert.Equal(0.3f, Get<AudioSource>("/SoundManager/Sound/click").volume);
        IceSoundManager sound = UnityEngine.Object.FindObjectOfType(typeof(IceSoundManager)) as IceSoundManager;
        // Resuming the music channel at full volume still leaves bgm silent, because a stored
        // volume of 0 turns the channel off.
        sound.ResumeAll("Music", 1f);
        Assert.False(Get<AudioSource>("/SoundManager/Music/bgm").isPlaying);
        Do("tap backBtn");
        Assert.True(Shown(MAIN + "MainDlg"));
    }

    [Fact]
    public void Achievements_list_the_five_and_receive_pays_an_unlocked_one_once()
    {
        LocalDB.saveAchievement("2000meter", 1);
        ResetLocalDB();
        Launch();
        Do("tap achievement");
        string item = MAIN + "AchievementDlg/Item";
        // The unlocked achievement comes first; the rest keep their order.
        Assert.Equal(new[] { "2000meter", "1000meter", "3000meter", "4000meter", "5000meter" }, Enumerable.Range(0, 5).Select(i => Text(item + i + "/name")));
        Assert.Equal("2000", Text(item + "0/meter"));
        // Receive buttons are named by row, and only the unlocked row shows one.
        Assert.True(Shown(item + "0/receiveBtn0"));
        Assert.False(Shown(item + "1/receiveBtn1"));
        Do("tap receiveBtn0");
        // Receiving pays 200 and sets status 2, after which the button is gone and a second tap
        // pays nothing.
        Assert.Equal(200, LocalDB.gold);
        Assert.Equal(2, LocalDB.achievementsStatusList.Find(a => a.name == "2000meter").status);
        Assert.StartsWith("no button", Host.Run("tap receiveBtn0"));
        Assert.Equal(200, LocalDB.gold);
    }

    [Fact]
    public void Rate_from_a_dialog_opens_the_store_page()
    {
        Launch();
        Do("tap help", "tap rate", "wait 0.5");
        Assert.True(Shown(POPUP + "RateDlg"));
        // While the rate dialog is up, the dialog behind it cannot be reached.
        Assert.StartsWith("no button", Host.Run("tap backBtn"));
        Do("tap confirmBtn", "wait 0.5");
        Assert.Equal(new[] { STORE }, Application.openedURLs);
        Assert.False(Shown(POPUP + "RateDlg"));
        Do("tap backBtn");
        Assert.True(Shown(MAIN + "MainDlg"));
    }

    [Fact]
    public void Quit_key_opens_the_quit_dialog_whose_buttons_quit_rate_show_more_or_close()
    {
        Launch();
        Do("key Escape", "wait 0.5");
        Assert.True(Shown(POPUP + "QuitDlg"));
        Do("tap noBtn", "wait 0.5");
        Assert.False(Shown(POPUP + "QuitDlg"));
        // Home opens the quit dialog here too. moreBtn is expected to log ShowMoreGame and
        // confirmBtn to open the store page, and neither asks to quit.
        Do("key Home", "wait 0.5", "tap moreBtn", "tap confirmBtn", "wait 0.5");
        Assert.Contains(logs, l => l.Contains("ShowMoreGame"));
        Assert.Equal(new[] { STORE }, Application.openedURLs);
        Assert.False(Application.quitRequested);
        // Program.Main reads commands from Console.In, so the test feeds a script and captures the
        // output. The finally block restores both streams even if Main throws, which keeps later
        // tests on the real console.
        System.IO.TextReader input = Console.In;
        System.IO.TextWriter output = Console.Out;
        var screen = new System.IO.StringWriter();
        Console.SetIn(new System.IO.StringReader("key Escape\nwait 1\ntap yesBtn\nshow\n"));
        Console.SetOut(screen);
        try { Program.Main(); }
        finally { Console.SetIn(input); Console.SetOut(output); }
        Assert.True(Application.quitRequested);
        // Nothing written means the trailing show printed nothing once yesBtn had asked to quit.
        Assert.Equal(string.Empty, screen.ToString());
    }

    [Fact]
    public void Moto_shop_browses_the_five_motos_with_price_lock_and_bars()
    {
        // 1234 gold shows in the title. Ghost, the first moto, is unlocked, so it has no buy
        // button.
        LocalDB.gold = 1234;
        Launch();
        Do("tap play", "wait 1");
        string shop = MAIN + "SelectCarDlg/";
        Assert.Equal("Ghost", Text(shop + "selectCarBtn/name"));
        Assert.Equal("1234", Text(shop + "Title/coinNum"));
        Assert.False(Shown(shop + "Title/buyBtn"));
        Assert.True(Shown(shop + "lock/lockPan/icon0/selectedUnlocked"));
        // Right moves to the next moto after its 1.2 second slide; Viper costs 2000 and is locked.
        Do("tap rightButtonContainer", "wait 1.2");
        Assert.Equal("Viper", Text(shop + "selectCarBtn/name"));
        Assert.Equal("2000", Text(shop + "coin/coinNum"));
        Assert.True(Shown(shop + "Title/buyBtn"));
        Assert.True(Shown(shop + "lock/lockPan/icon1/selectedLocked"));
        Assert.Equal(new[] { "2", "2", "1" }, new[] { "life", "speed", "score" }.Select(b => Text(shop + "play/lifePan/" + b + "Item/num")));
        string life = shop + "play/lifePan/lifeItemContainer/slot";
        // The life bar has five slots: Viper's two filled, two to reinforce, and a fifth showing
        // neither.
        Assert.Equal(new[] { "green", "green", "gray", "gray", null }, Enumerable.Range(0, 5).Select(i => Shown(life + i + "/green") ? "green" : Shown(life + i + "/gray") ? "gray" : null));
        // Two steps left from Viper pass Ghost and wrap to Death, the last moto.
        Do("tap leftButtonContainer", "wait 1.2", "tap leftButtonContainer", "wait 1.2");
        Assert.Equal("Death", Text(shop + "selectCarBtn/name"));
    }

    [Fact]
    public void Buying_a_moto_takes_its_price_unlocks_and_selects_it()
    {
        // 2500 - 2000 leaves 500. unlockCar is a bit mask, so unlocking moto 1 turns 1 into 1 | 1
        // << 1 = 3.
        LocalDB.gold = 2500;
        Launch();
        Do("tap play", "wait 1", "tap rightButtonContainer", "wait 1.2", "tap buyBtn");
        Assert.Equal(500, LocalDB.gold);
        Assert.Equal("500", Text(MAIN + "SelectCarDlg/Title/coinNum"));
        Assert.Equal(3, LocalDB.unlockCar);
        Assert.Equal(1, LocalDB.selectCar);
        Assert.False(Shown(MAIN + "SelectCarDlg/Title/buyBtn"));
    }

    [Fact]
    public void Reinforcing_life_after_confirming_takes_gold_stores_the_level_and_grows_the_bar()
    {
        LocalDB.gold = 1000;
        Launch();
        // Tapping add only asks; gold stays 1000 until confirm takes 500.
        Do("tap play", "wait 1", "tap addIconLife", "wait 0.5");
        Assert.True(Shown(POPUP + "ReinforcedConfirmedDlg"));
        Assert.Equal(1000, LocalDB.gold);
        Do("tap confirmBtn", "wait 0.5");
        Assert.Equal(500, LocalDB.gold);
        // The level is saved per moto under a key ending in the moto index.
        Assert.Equal(1, PlayerPrefs.GetInt("com.pelrevik.DeathMoto.reinforcedCarLife0"));
        Assert.Equal("2", Text(MAIN + "SelectCarDlg/play/lifePan/lifeItem/num"));
        Assert.True(Shown(MAIN + "SelectCarDlg/play/lifePan/lifeItemContainer/slot1/green"));
    }

    [Fact]
    public void Play_on_an_unlocked_moto_shows_loading_progress_and_loads_the_game()
    {
        Launch();
        // The first play opens the shop; the second plays the selected moto.
        Do("tap play", "wait 1", "tap play");
        Assert.True(Shown(POPUP + "Loading"));
        // One frame per read: the loading number is expected at 30, then 60.
        string[] progress = Enumerable.Range(0, 2).Select(i => { Host.Frames(1); return Text(POPUP + "Loading/Num"); }).ToArray();
        Assert.Equal(new[] { "30", "60" }, progress);
        Do("wait 0.5");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.NotNull(GameObject.Find("mycar"));
    }

    [Fact]
    public void Reward_box_levels_up_with_the_time_since_the_first_play_of_the_day_and_opens_more_games()
    {
        DateTime now = DateTime.Now;
        LocalDB.lastGameDay = now.DayOfYear;
        // The same second count RulesTests uses, set 130 minutes back. lastGameDay is today, so
        // the day is not restarted. 130 minutes falls between the 61 and 250 minute cases, giving
        // level 2 and 300.
        LocalDB.gameStartSecond = (now.DayOfYear * 24 + now.Hour) * 3600 + now.Minute * 60 + now.Second - 130 * 60;
        Launch();
        Do("tap play", "wait 1");
        Assert.Equal(2, LocalDB.rewardLevel);
        Assert.Equal(300, LocalDB.rewardCount);
        Assert.True(Shown(MAIN + "SelectCarDlg/UIRewardBox/ExistReward"));
        Assert.False(Shown(MAIN + "SelectCarDlg/UIRewardBox/NoReward"));
        Do("tap Box");
        // With a reward ready, tapping the box is expected to log ShowMoreGame.
        Assert.Contains(logs, l => l.Contains("ShowMoreGame"));
    }

    [Fact]
    public void Free_gold_comes_only_when_the_sdk_reports_it_and_shows_the_amount()
    {
        Launch();
        Do("tap play", "wait 1", "tap freeCoin", "wait 1");
        Assert.Contains(logs, l => l.Contains("ShowFreeCoin"));
        Assert.Equal(0, LocalDB.gold);
        // Tapping freeCoin only logs the request; gold comes when the listener's success callback
        // gets an amount, here "50".
        TaltetixListener.OnGetFreeGoldSuccess("50");
        Do("wait 0.5");
        Assert.Equal(50, LocalDB.gold);
        Assert.Equal("50", Text(MAIN + "SelectCarDlg/Title/coinNum"));
        Assert.Equal("50", Text(POPUP + "FreeGoldDlg/coinNum"));
        Do("tap yesBtn");
        Assert.False(Shown(POPUP + "FreeGoldDlg"));
    }

    [Fact]
    public void Sound_button_toggles_sound_off_and_which_button_shows()
    {
        Launch();
        // Tapping the shown SoundOn turns sound off and swaps which button is visible.
        Do("tap SoundOn");
        Assert.True(LocalDB.soundOff);
        Assert.True(Shown(MAIN + "MainDlg/Sound/SoundOff"));
        Assert.False(Shown(MAIN + "MainDlg/Sound/SoundOn"));
        Do("tap SoundOff");
        Assert.False(LocalDB.soundOff);
        Assert.True(Shown(MAIN + "MainDlg/Sound/SoundOn"));
    }

    [Fact]
    public void Sounds_play_in_their_channel_at_the_stored_volume_and_not_in_a_channel_that_is_off()
    {
        Launch();
        AudioSource click = Get<AudioSource>("/SoundManager/Sound/click");
        Do("tap help");
        Assert.True(click.isPlaying);
        Assert.Equal(LocalDB.soundVolume, click.volume);
        // The one-second wait lets earlier clicks stop, so isPlaying after rate reflects only that
        // tap at volume 0.
        Do("tap backBtn", "tap option", "set SoundVolume 0", "wait 1", "tap rate");
        Assert.False(click.isPlaying);
    }
}
