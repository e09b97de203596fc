/*
 * Connects the game scene's notifications to sound, game flow and dialogs. OnRegister loads saved
 * settings, finds the loading, countdown, over, pause and option dialogs under the UI root and
 * hides the first four. It then sets the Sound and Music channels from the saved volumes and
 * starts the game. HandleNotification switches on the notification name, and the sound cases use
 * the body's string as the sound id. The showMain case tears the game down, loads the Menu scene,
 * saves settings and unregisters this mediator.
 */
using IceEngine.Patterns;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Interfaces;

public class GameMediator : Mediator
{
    public new const string NAME = "GameMediator";

    private IceSoundManager soundManager;
    private CountDownShow countDown;
    private PauseDlg pause;
    private OverDlg over;
    private Loading loading;
    private OptionDlg optionDlg;

    public GameMediator()
        : base(NAME)
    {
    }

    public override void OnRegister()
    {
        LocalDB.Init();

        // The dialogs are looked up by fixed child names under this node, so renaming them in the
        // scene breaks registration.
        Transform guiRoot = GameObject.Find("/UIRoot/Camera/Anchor").transform.Find("GameDlg");


        loading = guiRoot.Find("Loading").GetComponent<Loading>();
        countDown = guiRoot.Find("CountDown").GetComponent<CountDownShow>();
        over = guiRoot.Find("DlgOver").GetComponent<OverDlg>();
        pause = guiRoot.Find("DlgPause").GetComponent<PauseDlg>();
        optionDlg = guiRoot.Find("OptionDlg").GetComponent<OptionDlg>();
        loading.RemoveSelf();
        countDown.RemoveSelf();
        over.RemoveSelf();
        pause.RemoveSelf();

        soundManager = Object.FindObjectOfType(typeof(IceSoundManager)) as IceSoundManager;
        // A volume of about zero mutes the channel; any other volume unmutes it, and the saved
        // volumes are applied afterward.
        if (Mathf.Approximately(0, LocalDB.soundVolume))
        {
            soundManager.SetChannelSoundOff("Sound", true);
        }
        else
        {
            soundManager.SetChannelSoundOff("Sound", false);
        }
        if (Mathf.Approximately(0, LocalDB.musicVolume))
        {
            soundManager.SetChannelSoundOff("Music", true);
        }
        else
        {
            soundManager.SetChannelSoundOff("Music", false);
        }

        soundManager.SetChannelVolume("Music", LocalDB.musicVolume);
        soundManager.SetChannelVolume("Sound", LocalDB.soundVolume);
        // Runs last so the dialogs and sound channels are ready before the game starts.
        Game.Instance.FirstStart();
    }

    public override IList<string> ListNotificationInterests()
    {
        // Only names listed here are delivered to HandleNotification, so each case below needs its
        // name in this list.
        List<string> list = new List<string>();
        list.Add("playSound");
        list.Add("stopSound");
        list.Add("playSoundLoop");
        list.Add("playBgMusic");
        list.Add("startGame");
        list.Add("restartGame");
        list.Add("countdown");
        list.Add("pauseGame");
        list.Add("gameOver");
        list.Add("resumeGame");
        list.Add("soundOff");
        list.Add("showMain");
        list.Add("showOption");
        
        return list;
    }


    public override void HandleNotification(INotification notification)
    {
        object obj = notification.Body;
        string notificationName = notification.Name;
        switch (notificationName)
        {
            case "playSound":
                // soundManager comes from a scene search in OnRegister and may be null, so each
                // sound case checks it first.
                if (soundManager != null)
                {
                    // Plays once at the saved sound volume; playSoundLoop below differs only in
                    // looping. Item sends eat_coins and PoliceCar sends car-collision this way.
                    soundManager.Play("Sound", obj.ToString(), false, LocalDB.soundVolume, 1f, AudioRolloffMode.Linear);
                }
                break;

            case "stopSound":
                if (soundManager != null)
                {
                    soundManager.Stop("Sound", obj.ToString());
                }
                break;

            case "playSoundLoop":
                if (soundManager != null)
                {
                    string _id = obj.ToString();
                    soundManager.Play("Sound",_id,true,LocalDB.soundVolume, 1f, AudioRolloffMode.Linear);
                }
                break;

            case "playBgMusic":
                if (soundManager != null)
                {
                    soundManager.ResumeAll("Music", LocalDB.musicVolume);
                }
                break;
            case "startGame":
                Game.Instance.StartGame();
                break;
            case "restartGame":
                Game.Instance.RestartGame();
                break;
            case "pauseGame":
                // The pause dialog is not shown while the game-over dialog is up.
                if (over.isHidden())
                {
                    pause.Show();
                }
                break;
            case "gameOver":
                // Hides pause first so the over dialog is not shown on top of it.
                pause.Hide();
                over.Show();
                break;
            case "resumeGame":
                Game.Instance.Resume();
                break;
            case "countdown":
                countDown.Show();
                break;
            case "soundOff":
                break;
            case "showMain":
                // The game is disposed and the camera deactivated before the Menu load starts;
                // settings are saved and this mediator removed afterward.
                Game.Instance.Dispose();
                over.RemoveSelf();
                pause.RemoveSelf();
                GameObject goCamera = GameObject.Find("MainCamera");
                if (goCamera != null)
                {
                    goCamera.SetActiveRecursively(false);
                }

                loading.Load("Menu");

                LocalDB.save();
                Facade.Instance.RemoveMediator(GameMediator.NAME);

                break;
            case "showOption":
                optionDlg.Show();
                break;
        }
    }
}
