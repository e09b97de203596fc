// Stand-in for the Taltetix ad and offer-wall SDK (a service): it shows no ad and grants nothing.
// Compiled with the game because TaltetixFacade extends the game's Facade. Each call is logged.
using System;
using UnityEngine;
using IceEngine.Patterns;

public enum AD_POS
{
    MIDDLE_BOTTOM,
    GAME_START,
    GAME_PAUSE,
    GAME_PASSLEVEL
}

public class TaltetixFacade : Facade
{
    private static TaltetixFacade _instance;
    public static new TaltetixFacade Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new TaltetixFacade();
            }
            return _instance;
        }
    }

    public void ShowAd(AD_MODE mode, AD_POS pos)
    {
        Debug.Log("Taltetix.ShowAd(" + mode + ", " + pos + "): no ad here");
    }

    public void ShowMoreGame(bool show)
    {
        Debug.Log("Taltetix.ShowMoreGame: more games");
    }

    /// <summary>The offer wall: here it grants no gold.</summary>
    public void ShowFreeCoin()
    {
        Debug.Log("Taltetix.ShowFreeCoin: offer wall, no gold granted");
    }

    /// <summary>The native exit prompt hands the exit back to the main menu, as the SDK's callback does.</summary>
    public void OnQuit()
    {
        Debug.Log("Taltetix.OnQuit");
        MainMenu menu = UnityEngine.Object.FindObjectOfType(typeof(MainMenu)) as MainMenu;
        if (menu != null)
        {
            menu.SendMessage("CallBack");
        }
    }
}

public static class TaltetixListener
{
    public static event Action<int> GetFreeGoldSuccessEvent;

    /// <summary>How the native SDK reports gold from the offer wall (the amount as text). Nothing here calls it.</summary>
    public static void OnGetFreeGoldSuccess(string gold)
    {
        if (GetFreeGoldSuccessEvent != null)
        {
            GetFreeGoldSuccessEvent(int.Parse(gold));
        }
    }
}
