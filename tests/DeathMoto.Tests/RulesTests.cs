/*
 * Checks the rules the menu jobs depend on. Some tests go straight to LocalDB and reload it with
 * ResetLocalDB and Init. Others drive the shop through Do. The rest ride in the Game level through
 * Ride. There, the tests set the pause flag and move cars, police and the moto themselves,
 * stepping frames with Host.Frames and Car.UpdateActiveCars. Cars and items are placed relative to
 * the moto's z.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules that the jobs rest on: LocalDB, the shop's refusals, the cars, the police, crashes, items and the reward box.</summary>
public class RulesTests : GameTest
{
    private static Transform Moto { get { return Game.mycar_transform; } }

    [Fact]
    public void LocalDB_ranks_keep_the_twenty_best_in_score_order_across_launches()
    {
        // Fixed seed, so the 30 scores are the same every run; repeats can occur, so only scores
        // are compared.
        System.Random rng = new System.Random(7);
        int[] scores = Enumerable.Range(0, 30).Select(i => rng.Next(1000)).ToArray();
        foreach (int s in scores) LocalDB.addScore("P", s, "00:01");
        ResetLocalDB();
        Assert.Equal(scores.OrderByDescending(s => s).Take(20), LocalDB.rankList.Select(r => r.score));
    }

    [Fact]
    public void LocalDB_gold_is_stored_with_its_offset_and_starts_at_zero()
    {
        Assert.Equal(0, LocalDB.gold);
        LocalDB.gold = 100;
        // The saved int is gold less the fixed offset: 100 - 6490518 = -6490418.
        Assert.Equal(100 - 6490518, PlayerPrefs.GetInt("com.pelrevik.DeathMoto.gold"));
        Assert.Equal(100, LocalDB.gold);
    }

    [Fact]
    public void LocalDB_unlocks_only_the_first_moto_and_falls_back_to_it_from_a_locked_selection()
    {
        // A bit mask: 1 means only moto 0 is unlocked.
        Assert.Equal(1, LocalDB.unlockCar);
        PlayerPrefs.SetInt("com.pelrevik.DeathMoto.selectCar", 2);
        // A saved selection of a locked moto falls back to 0 on Init. After bit 2 is set (mask 5),
        // the same selection of 2 is kept.
        LocalDB.Init();
        Assert.Equal(0, LocalDB.selectCar);
        LocalDB.unlockCar |= 1 << 2;
        ResetLocalDB();
        LocalDB.Init();
        Assert.Equal(2, LocalDB.selectCar);
    }

    [Fact]
    public void LocalDB_lists_unlocked_achievements_first_and_never_lowers_a_status()
    {
        // Status 1 raises hasNewAchievements and moves 4000meter to the front.
        LocalDB.saveAchievement("4000meter", 1);
        ResetLocalDB();
        Assert.Equal(1, LocalDB.hasNewAchievements);
        Assert.Equal("4000meter", LocalDB.achievementsStatusList[0].name);
        LocalDB.saveAchievement("4000meter", 2);
        // A later 1 does not lower the 2; once received, 4000meter returns to its index, 3, and
        // nothing is new.
        LocalDB.saveAchievement("4000meter", 1);
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, LocalDB.achievementsStatusList.Select(a => a.index));
        Assert.Equal(2, LocalDB.achievementsStatusList[3].status);
        Assert.Equal(0, LocalDB.hasNewAchievements);
    }

    [Fact]
    public void Shop_refuses_with_the_shortfall_at_the_cap_and_on_a_locked_moto()
    {
        LocalDB.gold = 100;
        Launch();
        Do("tap play", "wait 1", "tap addIconLife", "wait 0.5");
        // Reinforcing life costs 500, so 100 gold is short by 400.
        Assert.Equal("400", Text(POPUP + "NotEnoughGoldDlg/shortGold"));
        Do("tap confirmBtn", "wait 0.5");
        // Sets moto 0's score reinforcement to the first step value, at which the shop refuses
        // another step.
        LocalDB.reinforcedCarScore(0, Global.SCORE_MULTI_STEP_INT[0]);
        Do("tap addIconScore", "wait 0.5");
        Assert.True(Shown(POPUP + "HadReinforcedDlg"));
        Do("tap confirmBtn", "wait 0.5", "tap rightButtonContainer", "wait 1.2", "tap buyBtn", "wait 0.5");
        // Viper's 2000 less 100 leaves 1900 short.
        Assert.Equal("1900", Text(POPUP + "NotEnoughGoldDlg/shortGold"));
        Do("tap cancelBtn", "wait 0.5", "tap addIconSpeed", "wait 0.5");
        Assert.True(Shown(POPUP + "CarNotBuyDlg"));
        // Reinforcing or playing a locked moto only shows CarNotBuyDlg; the level stays Menu and
        // gold stays 100.
        Do("tap confirmBtn", "wait 0.5", "tap play", "wait 0.5");
        Assert.True(Shown(POPUP + "CarNotBuyDlg"));
        Assert.Equal("Menu", Application.loadedLevelName);
        Assert.Equal(100, LocalDB.gold);
    }

    private static Car NewNpcCar(int type, float x, float dz)
    {
        // CreateInstance is a non-public static on NpcCar, so it is reached through reflection
        // with the car type. The car is put at lane x, dz ahead of the moto, at speed 30.
        Car car = (Car)typeof(NpcCar).GetMethod("CreateInstance", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { type });
        car.SetX(x, false);
        car.SetZ(Moto.position.z + dz, false);
        car.Speed = 30;
        return car;
    }

    [Fact]
    public void Car_close_behind_another_in_its_lane_changes_to_the_middle_lane()
    {
        Ride(true);
        Car.ClearActiveCars();
        Global.m_gamePause = true;
        // Right lane (x 4): cars at 300 and 280, only 20 apart. Left lane (-4): at 200 and 130, 70
        // apart.
        Car ahead = NewNpcCar(0, 4, 300), behind = NewNpcCar(1, 4, 280), left = NewNpcCar(2, -4, 200);
        NewNpcCar(3, -4, 130);
        for (int i = 0; i < 60; i++)
        {
            Host.Frames(1);
            Car.UpdateActiveCars(float.MinValue);
        }
        // After 60 frames only the close follower has moved to the middle lane (x 0); the others
        // keep their lanes.
        Assert.Equal(4f, ahead.GetX(false));
        Assert.Equal(0f, behind.GetX(false));
        Assert.Equal(-4f, left.GetX(false));
    }

    [Fact]
    public void Police_chases_a_slow_moto_into_an_overtake_gives_up_on_a_fast_one_and_crashes_into_cars()
    {
        // The starting speed and moto 0's top speed. The police is expected to overtake below 0.6
        // of Game.maxSpeed and to give up at or above it.
        foreach (float speed in new[] { Global.START_CAR_SPEED.z, Global.MAX_CAR_SPEED[0] })
        {
            Ride();
            Global.m_gamePause = true;
            Game.moveSpeed = new Vector3(0, 0, speed);
            PoliceCar police = Game.Instance.police;
            police.SetActiveRecursively(true);
            police.SetX(Moto.position.x, false);
            // Police starts 11 units behind the moto in the same x.
            police.SetZ(Moto.position.z - 11, false);
            for (int i = 0; i < 400 && police.state != PoliceCar.ST_OVERTAKE && police.state != PoliceCar.ST_GIVEUP; i++)
            {
                Host.Frames(1);
                Car.UpdateActiveCars(float.MinValue);
                // The game is paused, so the test moves the moto itself at moveSpeed.
                Moto.position += Game.moveSpeed * Time.deltaTime;
                if (i == 0) Assert.Equal(PoliceCar.ST_CHASE, police.state);
            }
            Assert.Equal(speed < Game.maxSpeed * 0.6f ? PoliceCar.ST_OVERTAKE : PoliceCar.ST_GIVEUP, police.state);
            if (police.state != PoliceCar.ST_OVERTAKE) continue;
            // overlapping the moto from its left, the overtaking police car turns right, the way it dodges
            typeof(Car).GetField("dir", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(police, Car.TURN_DIR.NORMAL);
            // Half a unit left of the moto at the same z, so the two overlap.
            police.SetX(Moto.position.x - 0.5f, false);
            police.SetZ(Moto.position.z, false);
            Car.UpdateActiveCars(float.MinValue);
            Host.Frames(20);
            // A yaw between 1 and 180 degrees means the car has turned right.
            Assert.InRange(police.transform.eulerAngles.y, 1, 180);
        }
        Game.Instance.police.state = PoliceCar.ST_OVERTAKE;
        Ride(true);
        Car.ClearActiveCars();
        Global.m_gamePause = true;
        Game.Instance.police.SetActiveRecursively(true);
        Game.Instance.police.state = PoliceCar.ST_OVERTAKE;
        // dz is measured from the moto, so this puts the car 2 units behind the overtaking police
        // in the same x.
        Car hit = NewNpcCar(4, Game.Instance.police.GetX(false), Game.Instance.police.GetZ(false) - 2 - Moto.position.z);
        Car.UpdateActiveCars(float.MinValue);
        // One update is expected to make both colliders and give the struck car a Rigidbody.
        Assert.True(Game.Instance.police.IsCollider && hit.IsCollider);
        Assert.NotNull(hit.GetComponent<Rigidbody>());
    }

    [Fact]
    public void Crash_costs_a_life_resets_the_moto_and_the_last_life_ends_the_game()
    {
        // One life reinforcement gives 2 lives at the start.
        LocalDB.reinforcedCarLife(0, 1);
        Ride();
        Assert.Equal(2, GameUI.instance.life);
        // Steering hard for a second crashes the moto. One life is lost, and no game over follows
        // while one remains.
        Do("tilt 1", "wait 1", "tilt 0");
        Assert.Equal(1, GameUI.instance.life);
        Assert.Equal(1f, GameObject.Find(HUD + "Life").transform.localScale.x);
        Assert.False(Shown(DLG + "DlgOver"));
        Do("wait 3");
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        // After 3 seconds the run resumes with the moto back at x 0.
        Assert.Equal(0f, Moto.position.x, 0);
        Do("tilt 1", "wait 3");
        Assert.Equal(0, GameUI.instance.life);
        Assert.True(Shown(DLG + "DlgOver"));
    }

    private static Item Drop(int type, float x, float dz)
    {
        // Adding the item to list_items lets the scene update and collect it like a road item.
        Item item = Item.CreateInstance(type, new Vector3(x, 0, Moto.position.z + dz));
        GameScene.Instance.list_items.Add(item);
        return item;
    }

    /// <summary>The moto rides between the lanes, where no item that the road makes can reach it.</summary>
    [Fact]
    public void Items_magnet_pulls_coins_for_a_while_invincibility_ignores_crashes_and_life_is_capped()
    {
        LocalDB.reinforcedCarLife(0, 1);
        Ride();
        GameScene.Instance.ClearRoadItem();
        // x 2 lies between the lanes. Items dropped at x 2 reach the moto; the coin at x 6 can
        // reach it only through the magnet.
        Moto.position = new Vector3(2, Moto.position.y, Moto.position.z);
        Drop(1, 2, 8);
        Do("wait 0.3");
        Assert.True(Global.isShowMagnet);
        Assert.True(Shown(HUD + "IconMagnet"));
        int gold = LocalDB.gold;
        Item coin = Drop(0, 6, 25);
        Do("wait 1");
        // The magnet pulls the off-path coin in, worth 5 gold, and removes it from the list.
        Assert.Equal(gold + 5, LocalDB.gold);
        Assert.DoesNotContain(coin, GameScene.Instance.list_items);
        // After 16 more seconds the magnet has worn off.
        Do("wait 16");
        Assert.False(Global.isShowMagnet);

        Drop(2, 2, 8);
        Do("wait 0.3");
        // Invincibility swaps the moto's shader to the alpha-blend one until it ends.
        Assert.Equal("iPhone/AlphaBlend_Color", GameObject.Find("mycar").renderer.sharedMaterials[0].shader.name);
        PoliceCar police = Game.Instance.police;
        police.SetActiveRecursively(true);
        police.SetX(Moto.position.x, false);
        // Police placed 2 units ahead would be a crash, but the run goes on with both lives.
        police.SetZ(Moto.position.z + 2, false);
        Host.Frames(1);
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        Assert.Equal(2, GameUI.instance.life);
        police.Dispose();
        Do("wait 11");
        Assert.Equal("iPhone/SolidTexture", GameObject.Find("mycar").renderer.sharedMaterials[0].shader.name);

        // With carLife set to 1, the first life item brings the count to 2 and a second leaves it
        // at 2.
        Game.Instance.carLife = 1;
        Drop(3, 2, 8);
        Do("wait 0.3");
        Assert.Equal(2, GameUI.instance.life);
        Drop(3, 2, 8);
        Do("wait 0.3");
        Assert.Equal(2, GameUI.instance.life);
    }

    [Fact]
    public void Reward_level_follows_the_minutes_since_the_day_began_and_a_new_day_starts_over()
    {
        Launch();
        Do("tap play", "wait 1");
        Transform box = GameObject.Find(MAIN + "SelectCarDlg/UIRewardBox").transform;
        DateTime now = DateTime.Now;
        // Seconds counted from the day of the year in hours, the same scale gameStartSecond uses.
        int second = (now.DayOfYear * 24 + now.Hour) * 3600 + now.Minute * 60 + now.Second;
        // Minutes since the start, expected level and count: 59 → 0 and 100, 61 → 1 and 200, 250 →
        // 3 and 400.
        foreach (int[] c in new[] { new[] { 59, 0, 100 }, new[] { 61, 1, 200 }, new[] { 250, 3, 400 } })
        {
            LocalDB.gameStartSecond = second - c[0] * 60;
            GameBox.initBox(box);
            Assert.Equal(c[1], LocalDB.rewardLevel);
            Assert.Equal(c[2], LocalDB.rewardCount);
        }
        // A last day before today starts a new day: level 0, today's day and a start second of
        // now, allowing 5 seconds of slack.
        LocalDB.lastGameDay = now.DayOfYear - 1;
        GameBox.initBox(box);
        Assert.Equal(now.DayOfYear, LocalDB.lastGameDay);
        Assert.Equal(0, LocalDB.rewardLevel);
        Assert.InRange(LocalDB.gameStartSecond, second, second + 5);
    }
}
