/*
 * Base for the scene tests. Its constructor returns the engine, PlayerPrefs, LocalDB's caches, the
 * pools, the active car list and the mediators to launch state before every test, and starts
 * collecting the log. Launch, Do, EnterGame and Ride drive play through Host's text commands.
 * Shown, Text, Get, Hud and Speed read the results back from the scene or from static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using IceEngine.Patterns;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts as a new player would: no objects, empty PlayerPrefs, LocalDB and the mediators as at launch.</summary>
public abstract class GameTest
{
    protected const string MAIN = "/UIRoot/Camera/Anchor/MainUI/";
    protected const string POPUP = "/Popup/Camera/Anchor/PopupUI/";
    protected const string HUD = "/UIRoot/Camera/Anchor/GameUI/";
    protected const string DLG = "/UIRoot/Camera/Anchor/GameDlg/";
    /// <summary>
    /// This list is static, so the constructor clears it; the callback registered there appends
    /// every logged message.
    /// </summary>
    protected static readonly List<string> logs = new List<string>();

    protected GameTest()
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "deathmoto-tests");
        PlayerPrefs.DeleteAll();
        ResetLocalDB();
        IceEngine.Utils.SafeObjPool<GameObject>.Clear();
        IceEngine.Utils.SafeObjPool<SceneObject>.Clear();
        ((IList)typeof(Car).GetField("activeCars", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        Facade.Instance.RemoveMediator(UIMediator.NAME);
        Facade.Instance.RemoveMediator(GameMediator.NAME);
        Game.gravitySensorScale = 1;
        Application.openedURLs.Clear();
        Application.quitRequested = false;
        logs.Clear();
        Application.RegisterLogCallback((text, stack, type) => logs.Add(text));
    }

    /// <summary>LocalDB as a new launch finds it: what it reads comes from PlayerPrefs again.</summary>
    protected static void ResetLocalDB()
    {
        foreach (string f in new[] { "_rankList", "_achievementsStatusList" }) Static(typeof(LocalDB), f, null);
        Static(typeof(LocalDB), "_hasInit", false);
        Static(typeof(LocalDB), "_selectCar", -1);
        // The reinforcement arrays are zeroed in place, keeping their length.
        foreach (int[] a in new[] { LocalDB.reinforcedLife, LocalDB.reinforcedSpeed, LocalDB.reinforcedScore }) Array.Clear(a, 0, a.Length);
    }

    protected static void Static(Type t, string field, object value)
    {
        // GetField returns null for a wrong name, so a misspelt field fails here with an
        // exception.
        t.GetField(field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, value);
    }

    protected static void Launch() { Host.Start(); }

    protected static void Do(params string[] commands)
    {
        // Host.Run answers with an empty string on success, so any other reply fails the test at
        // the command that caused it.
        foreach (string c in commands) Assert.Equal(string.Empty, Host.Run(c));
    }

    protected static bool Shown(string path) { return GameObject.Find(path) != null; }
    /// <summary>
    /// This throws if the path is not found or the object has no UILabel.
    /// </summary>
    protected static string Text(string path) { return GameObject.Find(path).GetComponent<UILabel>().text; }
    protected static T Get<T>(string path) where T : Component { return GameObject.Find(path).GetComponent<T>(); }

    /// <summary>From the menu through the shop into the Game level, the moto riding in.</summary>
    protected static void EnterGame()
    {
        Launch();
        Do("tap play", "wait 1", "tap play", "wait 3");
    }

    /// <summary>In the game, past the countdown: running; without traffic unless asked.</summary>
    protected static void Ride(bool traffic = false)
    {
        EnterGame();
        Do("tap", "wait 4");
        Assert.Equal(Game.ST_RUN, Game.Instance.state);
        if (traffic) return;
        // Without traffic, the active cars and the NPC car pools are emptied; the pools use keys
        // from 200, one per name in NPC_CAR_NAME. The police car's last deactivation time is then
        // pushed to float.MaxValue.
        Car.ClearActiveCars();
        for (int i = 0; i < Global.NPC_CAR_NAME.Length; i++) IceEngine.Utils.SafeObjPool<GameObject>.Clear(200 + i);
        Static(typeof(PoliceCar), "_lastDeactiveTime", float.MaxValue);
    }

    protected static int Hud(string label) { return int.Parse(Text(HUD + label)); }
    protected static float Speed { get { return Game.moveSpeed.z; } }
}
