/*
 * Options screen that ties NGUI sliders and checkboxes to the settings stored in LocalDB:
 * gravity-sensor strength, control mode, and music and sound volume. Awake caches the widgets and
 * the sound manager. Show pushes the stored values into the widgets and the audio channels. The
 * slider and checkbox callbacks write each change back to LocalDB and apply it at once. The back
 * button returns to whichever screen owns the dialog, judged by the parent's name, and reapplies
 * the mute state of each channel.
 */
using IceEngine.Interfaces;
using IceEngine.Patterns;
using UnityEngine;

public class OptionDlg : BaseUI {
	private IceSoundManager soundManager;
	
	private UISlider 		gravitySensorSlider;
	private UICheckbox		gravitySensorCheckbox;
	
	private UICheckbox		buttonCheckbox;
	
	private UISlider		musicVolumeSlider;
	private UISlider		soundVolumeSlider;
	
	void Start () {
		// Finds the same widgets again. buttonCheckbox and soundManager are set only in Awake,
		// which Unity runs before Start.
		gravitySensorSlider = transform.Find("DragPanel/ItemLayer/GravitySensor").GetComponent<UISlider>();
		gravitySensorCheckbox = transform.Find("DragPanel/ItemLayer/GravitySensor/Checkbox").GetComponent<UICheckbox>(); 
		musicVolumeSlider = transform.Find("DragPanel/ItemLayer/MusicVolume").GetComponent<UISlider>(); 
		soundVolumeSlider = transform.Find("DragPanel/ItemLayer/SoundVolume").GetComponent<UISlider>();
	}
	
	void Update () {
	
	}
	
	void Awake () {
		// Disabling the component stops Update calls but leaves the GameObject active.
		enabled = false;
		
		gravitySensorSlider = transform.Find("DragPanel/ItemLayer/GravitySensor").GetComponent<UISlider>();
		gravitySensorCheckbox = transform.Find("DragPanel/ItemLayer/GravitySensor/Checkbox").GetComponent<UICheckbox>(); 
		musicVolumeSlider = transform.Find("DragPanel/ItemLayer/MusicVolume").GetComponent<UISlider>(); 
		soundVolumeSlider = transform.Find("DragPanel/ItemLayer/SoundVolume").GetComponent<UISlider>();
		
		// Uses the first IceSoundManager in the scene. Show and every callback call into it
		// directly, so one must exist.
		soundManager = FindObjectOfType(typeof(IceSoundManager)) as IceSoundManager;
		
		buttonCheckbox = transform.Find("DragPanel/Button").GetComponent<UICheckbox>();
	}
	
	/// <summary>
	/// Here "enabled" means the whole GameObject hierarchy is active, not the component.
	/// </summary>
	protected override bool selfEnabled {
        get { return gameObject.active; }
        set { gameObject.SetActiveRecursively(value); }
    }
	
	#region implement
	public override void Show() {
		base.Show();
		
		// The two checkboxes form a complementary pair: exactly one of them is checked, depending
		// on LocalDB.isGravitySensor.
		gravitySensorCheckbox.isChecked = LocalDB.isGravitySensor;
		buttonCheckbox.isChecked = !LocalDB.isGravitySensor;
		
		gravitySensorSlider.sliderValue = LocalDB.gravitySensor;
		
		musicVolumeSlider.sliderValue = LocalDB.musicVolume;
		soundManager.SetChannelVolume("Music", LocalDB.musicVolume);
		soundVolumeSlider.sliderValue = LocalDB.soundVolume;
		soundManager.SetChannelVolume("Sound", LocalDB.soundVolume);
	}
	#endregion
	
	
	void OnClick() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		GameObject obj = UICamera.lastHit.collider.gameObject;
		switch (obj.name) {
			case "backBtn":
				// The parent's name decides where "back" leads. Under any other parent, only the
				// audio is reapplied and the dialog hides.
				if(transform.parent.name == "MainUI") {
					app.SendNotification(Notifications.SHOW_MAIN);
				}
				if(transform.parent.name == "GameDlg") {
					app.SendNotification(Notifications.GAME_OVER);
				}
				
				//set music off
				if(Mathf.Approximately(0f, LocalDB.soundVolume)) {
					soundManager.SetChannelSoundOff("Sound", true);
				} else {
					soundManager.SetChannelSoundOff("Sound", false);
					soundManager.SetChannelVolume("Sound", LocalDB.soundVolume);
				}
				if(Mathf.Approximately(0f, LocalDB.musicVolume)) {
					soundManager.SetChannelSoundOff("Music", true);
				} else {
					soundManager.SetChannelSoundOff("Music", false);
					soundManager.SetChannelVolume("Music", LocalDB.musicVolume);
				}
				
				Hide();
				break;
			case "rate":
				app.SendNotification(Notifications.SHOW_RATE, gameObject);
				break;
			default:
				break;
		}
	}
	
	void OnSliderChangeGravitySensor () {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		// Stores the raw slider value (NGUI's 0..1) in LocalDB and scales it into the game. For
		// example, a value of 0.5 gives gravitySensorScale = 0.5 × MAX_GRAVITY_SENSOR_SCALE.
		Game.gravitySensorScale = Game.MAX_GRAVITY_SENSOR_SCALE * (LocalDB.gravitySensor = gravitySensorSlider.sliderValue);
	}
	void OnSliderChangeMusicVolume () {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		float value = musicVolumeSlider.sliderValue;
		LocalDB.musicVolume = value;
		// The mute flag follows the zero test, and the volume is still set, even to zero.
		if(Mathf.Approximately(0f, value)) {
			soundManager.SetChannelSoundOff("Music", true);
		} else {
			soundManager.SetChannelSoundOff("Music", false);
		}
		soundManager.SetChannelVolume("Music", value);
	}
	void OnSliderChangeSoundVolume () {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		float value = soundVolumeSlider.sliderValue;
		LocalDB.soundVolume = value;
		if(Mathf.Approximately(0f, value)) {
			soundManager.SetChannelSoundOff("Sound", true);
		} else {
			soundManager.SetChannelSoundOff("Sound", false);
		}
		soundManager.SetChannelVolume("Sound", value);
	}
	
	void OnActivateGravitySensor() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		// The setting follows this checkbox, and the button checkbox is set to its opposite.
		LocalDB.isGravitySensor = gravitySensorCheckbox.isChecked;
		if(gravitySensorCheckbox.isChecked) {
			buttonCheckbox.isChecked = false;
		} else {
			buttonCheckbox.isChecked = true;
		}
	}
	
	void OnActivateButton() {
		IFacade app = Facade.Instance;
		app.SendNotification(Notifications.PLAY_SOUND, "click");
		// Here the setting comes from the button checkbox: checked means button control, so
		// isGravitySensor becomes false.
		if(buttonCheckbox.isChecked) {
			gravitySensorCheckbox.isChecked = false;
			LocalDB.isGravitySensor = false;
		} else {
			gravitySensorCheckbox.isChecked = true;
			LocalDB.isGravitySensor = true;
		}
	}
}
