/*
 * Connects UI notifications to the menu screens and popups. When registered it initialises LocalDB
 * and finds every dialog under the main UI root and the popup root. It calls RemoveSelf on each
 * dialog, hides the car display container and applies the stored sound and music volumes.
 * ListNotificationInterests declares which notification names reach HandleNotification, which
 * routes each name to a dialog method or a sound call, passing the notification body through where
 * a dialog needs it.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using IceEngine.Patterns;
using IceEngine.Interfaces;


public class UIMediator : Mediator
{
	public new const String NAME = "UIMediator";

	/// <summary>
	/// Found by type when registered, and used by the playSound cases.
	/// </summary>
	private IceSoundManager soundManager;

	private Loading loading;
	private RankDlg rank;
	private SelectCarDlg selectCar;
	private HelpDlg help;
	private MainMenu main;
	private NotEnoughGoldDlg notEnoughGoldDlg;
	/// <summary>
	/// These fields reuse the NotEnoughGoldDlg component on different popup objects, so one dialog
	/// class serves three messages.
	/// </summary>
	private NotEnoughGoldDlg motoNotPurchasedDlg;
	private ReinforcedConfirmedDlg reinforcedConfirmedDlg;
	private NotEnoughGoldDlg hadReinforcedDlg;
	private QuitDlg quitDlg;
	private RateDlg rateDlg;
	private OptionDlg optionDlg;
	private AchievementDlg  achievementDlg;
	private FreeGoldDlg freeGoldDlg;
	
	public UIMediator()
		: base(NAME)
	{
	}
	
	/// <summary>
	/// LocalDB.Init runs first because the volume settings below are read from it.
	/// </summary>
	public override void OnRegister()
	{
		LocalDB.Init();

		// for main ui
		Transform trans = GameObject.Find ("/UIRoot/Camera/Anchor").transform.Find ("MainUI");
		main = trans.Find("MainDlg").GetComponent<MainMenu>();
		help = trans.Find("HelpDlg").GetComponent<HelpDlg>();
		rank = trans.Find("RankDlg").GetComponent<RankDlg>();
		selectCar = trans.Find("SelectCarDlg").GetComponent<SelectCarDlg>();
		
		optionDlg = trans.Find("OptionDlg").GetComponent<OptionDlg>();
		achievementDlg = trans.Find("AchievementDlg").GetComponent<AchievementDlg>();
		
		// for popup ui
		trans = GameObject.Find ("/Popup/Camera/Anchor").transform.Find ("PopupUI");
		loading = trans.Find ("Loading").GetComponent<Loading>();
		quitDlg = trans.Find("QuitDlg").GetComponent<QuitDlg>();
		notEnoughGoldDlg = trans.Find("NotEnoughGoldDlg").GetComponent<NotEnoughGoldDlg>();
		motoNotPurchasedDlg = trans.Find ("CarNotBuyDlg").GetComponent<NotEnoughGoldDlg>();
		reinforcedConfirmedDlg = trans.Find("ReinforcedConfirmedDlg").GetComponent<ReinforcedConfirmedDlg>();
		hadReinforcedDlg = trans.Find("HadReinforcedDlg").GetComponent<NotEnoughGoldDlg>();
		rateDlg = trans.Find("RateDlg").GetComponent<RateDlg>();
		freeGoldDlg = trans.Find("FreeGoldDlg").GetComponent<FreeGoldDlg>();


		help.RemoveSelf();
		rank.RemoveSelf();
		selectCar.RemoveSelf();
		motoNotPurchasedDlg.RemoveSelf();
		quitDlg.RemoveSelf();
		notEnoughGoldDlg.RemoveSelf();
		reinforcedConfirmedDlg.RemoveSelf();
		hadReinforcedDlg.RemoveSelf();
		rateDlg.RemoveSelf();
		loading.RemoveSelf();
		optionDlg.RemoveSelf();
		achievementDlg.RemoveSelf();
		freeGoldDlg.RemoveSelf();

		var container = GameObject.Find("/ShowMotos").transform.Find("ShowMotosContainer");
		container.gameObject.SetActiveRecursively(false);

		soundManager = UnityEngine.Object.FindObjectOfType(typeof(IceSoundManager)) as IceSoundManager;
		// A channel is switched off when its stored volume is approximately zero. Its volume is
		// then set anyway, so both channels always receive the stored value.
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
		
		soundManager.SetChannelVolume("Sound", LocalDB.soundVolume);
		soundManager.SetChannelVolume("Music", LocalDB.musicVolume);	
	}
	
	/// <summary>
	/// HandleNotification only receives names added to this list.
	/// </summary>
	public override IList<string> ListNotificationInterests()
	{
		List<string> interest = new List<string>();
		interest.Add ("playSound");
		interest.Add("playSoundLoop");
		
		interest.Add ("showMain");
		interest.Add ("hideMain");
		
		interest.Add ("showHelp");
		interest.Add ("hideHelp");
		
		interest.Add ("showSelectCar");
		interest.Add ("hideSelectCar");
		interest.Add ("showNotEnoughGold");
		
		interest.Add ("startGame");
		
		interest.Add("soundOff");
		
		interest.Add ("loadGame");
		
		interest.Add("showExit");

		interest.Add("showRank");
		interest.Add("showRate");
		interest.Add("showOption");
		interest.Add("showAchievement");
		// selectcar dialog
		interest.Add("showReinforcedConfirmed");
		interest.Add("showHavedReinforced");
		interest.Add("reinforcedCar");
		interest.Add("showNotPurchased");
		
		interest.Add("updateGold");

		interest.Add("showFreeGold");
		
		return interest;
	}
	
	/// <summary>
	/// For popup cases the body is treated as the GameObject that asked for the popup.
	/// </summary>
	public override void HandleNotification(INotification notification)
	{
		var data = notification.Body;
		var noteName = notification.Name;
		switch (noteName)
		{
		case "playSound":
			// Both sound cases play the clip named by the body on the Sound channel at the stored
			// sound volume. They differ only in the loop flag.
			if (soundManager != null)
				soundManager.Play("Sound", data.ToString(),false, LocalDB.soundVolume, 1.0f, UnityEngine.AudioRolloffMode.Linear);
			break;
		case "playSoundLoop":
			if (soundManager != null)
				soundManager.Play("Sound", data.ToString(),true, LocalDB.soundVolume, 1.0f, UnityEngine.AudioRolloffMode.Linear);
			break;
		case "showMain":
			main.Show();
			break;
		case "hideMain":
			main.Hide();
			break;
		case "showHelp":
			help.Show();
			break;
		case "hideHelp":
			help.Hide();
			break;
		case "showSelectCar":
			selectCar.Show();
			break;
		case "hideSelectCar":
			selectCar.Hide();
			break;
		case "soundOff":
			break;
		// This mediator is removed before the Game scene load starts, so it receives no more
		// notifications after this point.
		case "loadGame":
			selectCar.Hide();
			Facade.Instance.RemoveMediator(UIMediator.NAME);
			
			loading.Load("Game");
			break;
		case "showRank":
			rank.Show();
			break;
		case "showNotEnoughGold":
			notEnoughGoldDlg.Show(data as GameObject);
			break;
		case "showNotPurchased":
			motoNotPurchasedDlg.Show(data as GameObject);
			break;
		case "showReinforcedConfirmed":
			reinforcedConfirmedDlg.Show(data as GameObject);
			break;
		case "showHavedReinforced":
			hadReinforcedDlg.Show(data as GameObject);
			break;
		// This is where the upgrade that SelectCarDlg stored before confirmation is finally
		// applied.
		case "reinforcedCar":
			selectCar.ReinforcedCar();
			break;
		case "showExit":
			quitDlg.Show(data as GameObject);
			break;
		case "showRate":
			rateDlg.Show(data as GameObject);
			break;
		case "showOption":
			optionDlg.Show();
			break;
		case "showAchievement":
			achievementDlg.Show();
			break;
		case "updateGold":
			selectCar.updateTotalGold();
			break;

		case "showFreeGold":
			// A null body means 0; any other body is unboxed as an int.
			freeGoldDlg.Show(data == null ? 0 : (int)data);
			break;
		}
	}
}

public enum AD_MODE
{
	BANNER = 1,
	INTERSTITIAL =2
}
