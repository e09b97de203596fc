/*
 * Runs the car selection screen: browsing cars, buying them and buying per-car upgrades for life,
 * speed and score, all paid from LocalDB gold. ShowCars owns the current index and the slide
 * animation. Every change of the selectIcon property redraws the price, name, lock icons and
 * upgrade bars from Global tables and LocalDB. Clicks are dispatched by collider name, and dialogs
 * and sounds are requested through TaltetixFacade notifications. An upgrade is split in two steps:
 * OnClick checks it and asks for confirmation, then ReinforcedCar, called from UIMediator, charges
 * and applies the upgrade kind that OnClick stored.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectCarDlg : BaseUI
{
	/// <summary>
	/// Added to every car and upgrade price in this class, both when comparing against gold and
	/// when charging or displaying it.
	/// </summary>
	private const int PRICE_OFFSET = 6490518;

	public List<GameObject> carList;
	public List<GameObject> lifes;

	private UILabel price;
	private UILabel gold;
	private UILabel motoName;
	
	
	private GameObject lockPan;
	private GameObject buy;
	private GameObject coinContainer;
	private Transform lifeItemContainer;
	private Transform speedItemContainer;
	private Transform scoreItemContainer;
	private UILabel lifeItemLabel;
	private UILabel speedItemLabel;
	private UILabel scoreItemLabel;
	/// <summary>
	/// Recreated on each OnEnable and is the single source of the current car index; selectIcon
	/// reads it rather than keeping its own copy.
	/// </summary>
	private ShowCars cars;
	/// <summary>
	/// Set by OnClick just before asking for confirmation and read later by ReinforcedCar, so it
	/// must still hold the kind the player confirmed.
	/// </summary>
	private REINFORCED_KIND reinforcedKind = REINFORCED_KIND.LIFE;
	/// <summary>
	/// Together with hasReachEnd, drives the arrow-button pulse in Update.
	/// </summary>
	private int frameCounter = 0;
	private bool hasReachEnd = false;

	public enum REINFORCED_KIND
	{
		LIFE,
		SPEED,
		SCORE
	}

	/// <summary>
	/// Caches the label and panel references that Show and the selectIcon setter depend on, so this
	/// must run before either is used.
	/// </summary>
	private void OnEnable()
	{
		var trans = this.transform;
		price = trans.Find("coin/coinNum").GetComponent<UILabel>();
		// Placeholder text only; Show and the selectIcon setter overwrite both labels with real
		// values.
		price.text = "2000";
		gold = trans.Find("Title/coinNum").GetComponent<UILabel>();
		gold.text = "0";
		motoName = trans.Find ("selectCarBtn/name").GetComponent<UILabel>();

		lockPan = trans.Find("lock/lockPan").gameObject;
		buy = trans.Find("Title/buyBtn").gameObject;
		coinContainer = trans.Find ("coin").gameObject;

		// Show motor container
		var container = GameObject.Find("/ShowMotos").transform.Find("ShowMotosContainer");
		// The ShowCars constructor deactivates the car container, so no car is visible until the
		// first selectIcon assignment calls cars.Show.
		cars = new ShowCars(container, carList);
		
		// Update car's Property
		lifeItemContainer = trans.Find("play/lifePan/lifeItemContainer");
		lifeItemLabel = trans.Find("play/lifePan/lifeItem/num").GetComponent<UILabel>();
		
		speedItemContainer = trans.Find("play/lifePan/speedItemContainer");
		speedItemLabel = trans.Find("play/lifePan/speedItem/num").GetComponent<UILabel>();

		scoreItemContainer = trans.Find ("play/lifePan/scoreItemContainer");
		scoreItemLabel = trans.Find ("play/lifePan/scoreItem/num").GetComponent<UILabel>();
	}
	
	public void Start()
	{
		leftBtn = transform.Find("selectCarBtn/leftButtonContainer");
		rightBtn = transform.Find("selectCarBtn/rightButtonContainer");
	}

	private Transform leftBtn;
	private Transform rightBtn;

	/// <summary>
	/// Every 25 frames the arrows get a new scale target, alternating between 1.05 and 0.952381
	/// (their product is about 1). Each tween lasts 0.5 s, so a full grow-and-shrink cycle takes 50
	/// frames.
	/// </summary>
	public void Update()
	{
		frameCounter++;
		if (frameCounter % 25 == 0) {
			if (hasReachEnd) {
				Go.to(leftBtn, 0.5f, new GoTweenConfig().scale(1.05f));
				Go.to(rightBtn, 0.5f, new GoTweenConfig().scale(1.05f));
				hasReachEnd = false;
			} else {
				Go.to(leftBtn, 0.5f, new GoTweenConfig().scale(0.952381f));
				Go.to(rightBtn, 0.5f, new GoTweenConfig().scale(0.952381f));
				hasReachEnd = true;
			}
		}
	}

	/// <summary>
	/// Ignored while any popup is open. Otherwise plays a click sound and branches on the name of
	/// the collider hit by the UI camera.
	/// </summary>
	private void OnClick()
	{
		if (BasePopupUI.isPopupShow())
			return;

		TaltetixFacade.Instance.SendNotification("playSound", "click");

		var go = UICamera.lastHit.collider.gameObject;
		// Captured before any case changes the selection, so the upgrade cases check the car that
		// was on screen when the click happened.
		int curIdx = cars.idx;
		switch (go.name) {
		case "backBtn":
			TaltetixFacade.Instance.SendNotification("showMain");
			Hide();
			break;
		case "rate":
			TaltetixFacade.Instance.SendNotification("showRate", this.gameObject);
			break;
		case "buyBtn":
			int idx = cars.idx;
			// Example: a car priced 100 needs at least 100 + PRICE_OFFSET gold. Otherwise the
			// shortfall is stored for ShortGold and the not-enough-gold popup is requested.
			if (LocalDB.gold < Global.CAR_PRICE[idx] + PRICE_OFFSET)
			{
				_shortGold = Global.CAR_PRICE[idx] + PRICE_OFFSET - LocalDB.gold;
				TaltetixFacade.Instance.SendNotification("showNotEnoughGold", gameObject);
			}
			else
			{
				LocalDB.gold -= Global.CAR_PRICE[idx] + PRICE_OFFSET;
				// Sets one bit per car in the unlock mask that isLocked tests.
				LocalDB.unlockCar |= (byte)(1 << idx);
				LocalDB.save();
				
				gold.text = LocalDB.gold.ToString();
				// The index does not change here, so cars.Show returns early, but the setter still
				// redraws everything. Because the car is now unlocked, the redraw also hides the
				// buy button.
				selectIcon = idx;
				
				LocalDB.selectCar = idx;
			}
			break;
		case "play":
			// Checks the car currently on screen, not the stored LocalDB.selectCar.
			if (isLocked(selectIcon))
			{
				TaltetixFacade.Instance.SendNotification("showNotPurchased", gameObject);
				return;
			}
			
			TaltetixFacade.Instance.SendNotification("loadGame");
			break;
		case "leftButtonContainer":
			// The direction must be set before selectIcon changes, because the setter passes it to
			// cars.Show to pick the slide direction. Going below 0 or past the last car is wrapped
			// by ShowCars.
			hitRightBtn = false;
			selectIcon--;
			break;
		case "rightButtonContainer":
			 hitRightBtn = true;
			selectIcon++;
			break;
		case "addIconLife":
		{
			// The three upgrade cases share one order of checks: the car must be unlocked, the
			// upgrade must not already be at its cap, and gold must cover price plus offset. Only
			// then is the kind remembered and confirmation requested; no gold is spent here.
			if (isLocked(curIdx))
			{
				TaltetixFacade.Instance.SendNotification("showNotPurchased", gameObject);
				return;
			}

			if (LocalDB.reinforcedLife[curIdx] >= Global.CAR_EXTENDED_LIFE[curIdx])
			{
				TaltetixFacade.Instance.SendNotification("showHavedReinforced", gameObject);
				return;
			}
			
			if (LocalDB.gold < Global.CAR_REINFORCE_LIFE_PRICE[curIdx] + PRICE_OFFSET)
			{
				_shortGold = Global.CAR_REINFORCE_LIFE_PRICE[curIdx] + PRICE_OFFSET - LocalDB.gold;
				TaltetixFacade.Instance.SendNotification("showNotEnoughGold", gameObject);
			}
			else
			{
				reinforcedKind = REINFORCED_KIND.LIFE;
				TaltetixFacade.Instance.SendNotification("showReinforcedConfirmed", gameObject);
			}
			break;
		}
		case "addIconSpeed":
		{
			if (isLocked(curIdx))
			{
				TaltetixFacade.Instance.SendNotification("showNotPurchased", gameObject);
				return;
			}

			if (LocalDB.reinforcedSpeed[curIdx] >= Global.EXTENDED_CAR_SPEED[curIdx])
			{
				TaltetixFacade.Instance.SendNotification("showHavedReinforced", gameObject);
				return;
			}

			if (LocalDB.gold < Global.CAR_REINFORCE_SPEED_PRICE[curIdx] + PRICE_OFFSET)
			{
				_shortGold = Global.CAR_REINFORCE_SPEED_PRICE[curIdx] + PRICE_OFFSET - LocalDB.gold;
				TaltetixFacade.Instance.SendNotification("showNotEnoughGold", gameObject);
			}
			else
			{
				reinforcedKind = REINFORCED_KIND.SPEED;
				TaltetixFacade.Instance.SendNotification("showReinforcedConfirmed", gameObject);
			}
			break;
		}
		case "addIconScore":
		{
			if (isLocked(curIdx))
			{
				TaltetixFacade.Instance.SendNotification("showNotPurchased", gameObject);
				return;
			}
				
			if (LocalDB.reinforcedScore[curIdx] >= Global.SCORE_MULTI_STEP_INT[curIdx])
			{
				TaltetixFacade.Instance.SendNotification("showHavedReinforced", gameObject);
				return;
			}
				
			if (LocalDB.gold < Global.CAR_REINFORCE_SCORE_PRICE[curIdx] + PRICE_OFFSET)
			{
				_shortGold = Global.CAR_REINFORCE_SCORE_PRICE[curIdx] + PRICE_OFFSET - LocalDB.gold;
				TaltetixFacade.Instance.SendNotification("showNotEnoughGold", gameObject);
			}
			else
			{
				reinforcedKind = REINFORCED_KIND.SCORE;
				TaltetixFacade.Instance.SendNotification("showReinforcedConfirmed", gameObject);
			}
			break;
		}
		case "Box":
		case "NoReward":
			GameBox.acceptReward ( transform.Find("UIRewardBox"));
			break;
			case "freeCoin":
			TaltetixFacade.Instance.ShowFreeCoin();
				
				Debug.Log("freeCoin");
			break;
		}
	}
	
	/// <summary>
	/// Completes the upgrade that OnClick checked and stored in reinforcedKind, for the car
	/// currently shown. It does not check gold again, so it relies on that earlier check having
	/// passed for this same car.
	/// </summary>
	public void ReinforcedCar()
	{
		int idx = cars.idx;
		int curLevel = 0;
		switch (reinforcedKind)
		{
		case REINFORCED_KIND.LIFE:
			LocalDB.gold -= Global.CAR_REINFORCE_LIFE_PRICE[idx] + PRICE_OFFSET;
			curLevel = LocalDB.reinforcedLife[idx] + 1;
			// Clamps the new level to the cap. Example: a cap of 2 with a stored level of 2 would
			// give 3, which is cut back to 2.
			if (curLevel > Global.CAR_EXTENDED_LIFE[idx])
			{
				curLevel = Global.CAR_EXTENDED_LIFE[idx];
			}
			LocalDB.reinforcedCarLife(idx, curLevel);
			LocalDB.save();
			
			gold.text = LocalDB.gold.ToString();
			// Reassigning the same index skips the slide animation but redraws the bars with the
			// new level.
			selectIcon = idx;
			break;
		case REINFORCED_KIND.SPEED:
			LocalDB.gold -= Global.CAR_REINFORCE_SPEED_PRICE[idx] + PRICE_OFFSET;
			curLevel = LocalDB.reinforcedSpeed[idx] + 1;
			if (curLevel > Global.EXTENDED_CAR_SPEED[idx])
			{
				curLevel = Global.EXTENDED_CAR_SPEED[idx];
			}
			LocalDB.reinforcedCarSpeed(idx, curLevel);
			LocalDB.save();
			
			gold.text = LocalDB.gold.ToString();
			selectIcon = idx;
			break;
		case REINFORCED_KIND.SCORE:
			LocalDB.gold -= Global.CAR_REINFORCE_SCORE_PRICE[idx] + PRICE_OFFSET;
			curLevel = LocalDB.reinforcedScore[idx] + 1;
			if (curLevel > Global.SCORE_MULTI_STEP_INT[idx])
			{
				curLevel = Global.SCORE_MULTI_STEP_INT[idx];
			}
			LocalDB.reinforcedCarScore(idx, curLevel);
			LocalDB.save();
			
			gold.text = LocalDB.gold.ToString();
			selectIcon = idx;
			break;
		}
	}

	/// <summary>
	/// Hides the car container together with the dialog.
	/// </summary>
	public override void Hide()
	{
		cars.Hide();
		base.Hide();
	}

	/// <summary>
	/// Refreshes gold from LocalDB and restores the last chosen car. That assignment also redraws
	/// every bar and lock icon.
	/// </summary>
	public override void Show ()
	{
		base.Show();
		gold.text = LocalDB.gold.ToString();
		selectIcon = LocalDB.selectCar;
		
		GameBox.initBox( transform.Find("UIRewardBox"));
	}

	public void updateTotalGold()
	{
		gold.text = LocalDB.gold.ToString();
	}
	
	
	/// <summary>
	/// Stays -1 until a purchase or upgrade fails for lack of gold. After that it holds the amount
	/// still missing.
	/// </summary>
	private int _shortGold = -1;
	public int ShortGold
	{
		get
		{
			return _shortGold;
		}
	}
	
	/// <summary>
	/// true makes cars slide in from the right. Only the arrow clicks change this value.
	/// </summary>
	private bool hitRightBtn = true;
	private int lastIndex = -1;
	/// <summary>
	/// The getter returns ShowCars' index. The setter moves to a car and then redraws the whole
	/// screen for that car.
	/// </summary>
	public int selectIcon
	{
		get
		{
			return cars.idx;
		}
		set
		{
			lastIndex = selectIcon;
			cars.Show(value,hitRightBtn);
			// Replaces the raw value with the wrapped index. Example: with 3 cars and index 0, a
			// left click passes -1, ShowCars wraps it to 2, and everything below uses 2.
			value = cars.idx;
			price.text = (Global.CAR_PRICE[value] + PRICE_OFFSET).ToString();
			motoName.text = Global.MOTO_NAME[value];
			
			// updating life's property
			int originalLife = Global.CAR_LIFE[value];
			int curLife = LocalDB.reinforcedLife[value];
			int maxLife = originalLife + Global.CAR_EXTENDED_LIFE[value];
			lifeItemLabel.text = (originalLife + curLife).ToString(); 
			// Five slots are drawn: green up to base plus bought levels, gray up to the reachable
			// maximum, hidden beyond that. Example: base 2, bought 1, extended 2 gives slots 0-2
			// green, 3 gray and 4 hidden, and the label reads 3.
			for (int i=0; i<5; ++i)
			{
				if (i < originalLife + curLife)
				{
					lifeItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
					lifeItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(true);
				}
				else if (i < maxLife)
				{
					lifeItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(true);
					lifeItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
				}
				else
				{
					lifeItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
					lifeItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
				}
			}

			// updating lock or unlock UI
			var ctn = lockPan.transform;
			Transform trans = null;
			bool locked = false;
			// Child i of lockPan stands for car i. Every icon is first reset to plain lock or
			// unlock, with the selected variants off.
			for (int i=ctn.childCount-1; i>=0; i--)
			{
				trans = ctn.GetChild(i);
				locked = isLocked(i);
				if (locked)
				{
					trans.FindChild("lock").gameObject.active = true;
					trans.FindChild("unlock").gameObject.active = false;
					trans.FindChild("selectedLocked").gameObject.active = false;
					trans.FindChild("selectedUnlocked").gameObject.active = false;
				}
				else
				{
					trans.FindChild("unlock").gameObject.active = true;
					trans.FindChild("lock").gameObject.active = false;
					trans.FindChild("selectedLocked").gameObject.active = false;
					trans.FindChild("selectedUnlocked").gameObject.active = false;
				}
			}

			//updating select icon UI
			locked = isLocked(value);
			if (locked)
			{
				ctn.GetChild(cars.idx).FindChild("selectedLocked").gameObject.SetActiveRecursively(true);
				ctn.GetChild(cars.idx).FindChild("unlock").gameObject.SetActiveRecursively(false);
				ctn.GetChild(cars.idx).FindChild("selectedUnlocked").gameObject.SetActiveRecursively(false);
				ctn.GetChild(cars.idx).FindChild("lock").gameObject.SetActiveRecursively(false);
			}
			else
			{
				ctn.GetChild(cars.idx).FindChild("selectedLocked").gameObject.SetActiveRecursively(false);
				ctn.GetChild(cars.idx).FindChild("unlock").gameObject.SetActiveRecursively(false);
				ctn.GetChild(cars.idx).FindChild("selectedUnlocked").gameObject.SetActiveRecursively(true);
				ctn.GetChild(cars.idx).FindChild("lock").gameObject.SetActiveRecursively(false);
			}
			
			// updating speed's property
			int originalSpeed =  Global.MAX_CAR_SPEED_INT[value];
			int curSpeed = LocalDB.reinforcedSpeed[value];
			int maxSpeed = originalSpeed + Global.EXTENDED_CAR_SPEED[value];
			speedItemLabel.text = (originalSpeed + curSpeed).ToString();
			// Same three-state slot rule as the life bar, using the speed tables.
			for (int i=0; i<5; ++i)
			{
				if (i < originalSpeed + curSpeed)
				{
					speedItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(true);
					speedItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
				}
				else if (i < maxSpeed)
				{
					speedItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
					speedItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(true);
				}
				else
				{
					speedItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
					speedItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
				}
			}

			// updating score multiple property
			int originalScore =  Global.ORIGINAL_SCORE_MULTI_STEP_INT[value];
			int curScore = LocalDB.reinforcedScore[value];
			int maxScore = originalScore + Global.SCORE_MULTI_STEP_INT[value];
			scoreItemLabel.text = (originalScore + curScore).ToString();
			// Unlike the life and speed bars, this loop bound comes from
			// Global.MAX_REINFORCED_SCORE_MULTIPLE instead of a fixed 5.
			for (int i=0; i<Global.MAX_REINFORCED_SCORE_MULTIPLE; ++i)
			{
				if (i < originalScore + curScore)
				{
					scoreItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(true);
					scoreItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
				}
				else if (i < maxScore)
				{
					scoreItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
					scoreItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(true);
				}
				else
				{
					scoreItemContainer.GetChild(i).Find("green").gameObject.SetActiveRecursively(false);
					scoreItemContainer.GetChild(i).Find("gray").gameObject.SetActiveRecursively(false);
				}
			}

			// The buy button and price are visible only while the shown car is locked.
			buy.SetActiveRecursively(locked);
			coinContainer.SetActiveRecursively(locked);
			
			// Browsing onto a locked car leaves the stored selection at the last unlocked one.
			if (!locked)
				LocalDB.selectCar = value;
		}
	}

	/// <summary>
	/// Shift binds tighter than &amp;, so bit idx of the mask is tested. Example: mask 0b101 gives
	/// car 2 unlocked (4 &amp; 5 = 4) and car 1 locked (2 &amp; 5 = 0).
	/// </summary>
	public bool isLocked(int idx)
	{
		return (1 << idx & LocalDB.unlockCar) == 0;
	}
}



/// <summary>
/// Keeps the current car index and slides the outgoing and incoming car models across the stage
/// panel. The arrow buttons are hidden while the outgoing car is moving.
/// </summary>
internal class ShowCars
{
	/// <summary>
	/// Shared by all instances. This is the local x that every incoming car slides to.
	/// </summary>
	private static float carOriginalPosX;
	private static bool hasSetCarOriginalPosX;
	
	Transform panel;
	GameObject activeCar;
	GameObject floor;
	Transform parent;
	Transform leftBtn;
	Transform rightBtn;
	public int Count = 0;
	List<GameObject> cars;
	int _idx = -1;

	public ShowCars(Transform trans, List<GameObject> cars)
	{
		parent = trans;
		floor = parent.Find("Floor").gameObject;

		panel = trans.parent.Find("Panel");
		parent.gameObject.SetActiveRecursively(false);
		Count = cars.Count;		
		this.cars = cars;
		
		leftBtn = GameObject.Find ("selectCarBtn/leftButtonContainer").transform;
		rightBtn = GameObject.Find ("selectCarBtn/rightButtonContainer").transform;
	}
	
	private static float ANIMATION_TIME = 1.0f;

	/// <summary>
	/// Calling this with the current, unwrapped index does nothing. Any other index is wrapped into
	/// range, the old car slides out, and the new car slides in from the opposite side.
	/// </summary>
	public void Show(int index, bool hitRightButton)
	{
		if (_idx == index)
		{
			return;
		}

		parent.gameObject.active = true;
		panel.gameObject.active = true;
		floor.SetActiveRecursively(true);

		// Wraps at both ends. Example: with Count 4, -1 becomes 3 and 4 becomes 0.
		int newIdx = index < 0 ? Count - 1 : index >= Count ? 0 : index;
		// _idx is -1 on the first call, so there is no outgoing car to animate.
		if (_idx >= 0)
		{
			GameObject car = cars[_idx];
			car.transform.parent = panel;

			// Hidden until the outgoing tween finishes, which keeps a new click from starting
			// another switch mid-slide.
			leftBtn.gameObject.active = false;
			rightBtn.gameObject.active = false;

			// A right click sends the old car off to the negative side while the new car enters
			// from the positive side. A left click mirrors both.
			if (hitRightButton)
			{
				var pos = new Vector3(-Global.SELECTEDCAR_CAR_ORIGINAL_POSITION, car.transform.localPosition.y, car.transform.localPosition.z);
				Go.to (car.transform, ANIMATION_TIME, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.CubicIn)
				       .onComplete(delegate(AbstractGoTween go) {
					car.SetActiveRecursively(false);

					leftBtn.gameObject.active = true;
					rightBtn.gameObject.active = true;
				}));
			}
			else
			{
				var pos = new Vector3(Global.SELECTEDCAR_CAR_ORIGINAL_POSITION, car.transform.localPosition.y, car.transform.localPosition.z);
				Go.to (car.transform, ANIMATION_TIME, new GoTweenConfig().localPosition(pos).setEaseType(GoEaseType.CubicIn)
				       .onComplete(delegate(AbstractGoTween go) {
					car.SetActiveRecursively(false);

					leftBtn.gameObject.active = true;
					rightBtn.gameObject.active = true;
				}));
			}
		}
        // Assigned before the tweens finish, so idx already reports the new car during the
        // animation.
        _idx = newIdx;
	
		activeCar = cars[_idx];
		activeCar.SetActiveRecursively(true);
		// Parented under panel while it moves, then moved back to the container when its tween
		// completes.
		if (activeCar.transform.parent != panel)
		{
			activeCar.transform.parent = panel;
		}

		var endPos = new Vector3(carOriginalPosX, activeCar.transform.localPosition.y, activeCar.transform.localPosition.z);
		if (hitRightButton)
		{
			var startPos = new Vector3(Global.SELECTEDCAR_CAR_ORIGINAL_POSITION, activeCar.transform.localPosition.y, activeCar.transform.localPosition.z);
			activeCar.transform.localPosition = startPos;
			Go.to (activeCar.transform, ANIMATION_TIME, new GoTweenConfig().localPosition(endPos).setEaseType(GoEaseType.CubicOut)
			       .onComplete(delegate(AbstractGoTween go) {
				activeCar.transform.parent = parent;
			}));
		}
		else
		{
			var startPos = new Vector3(-Global.SELECTEDCAR_CAR_ORIGINAL_POSITION, activeCar.transform.localPosition.y, activeCar.transform.localPosition.z);
			activeCar.transform.localPosition = startPos;
			
			Go.to (activeCar.transform, ANIMATION_TIME, new GoTweenConfig().localPosition(endPos).setEaseType(GoEaseType.CubicOut)
			       .onComplete(delegate(AbstractGoTween go) {
				activeCar.transform.parent = parent;
			}));
		}
	}
	
	/// <summary>
	/// Only hides the containers; _idx is kept.
	/// </summary>
	public void Hide()
	{
		parent.gameObject.SetActiveRecursively(false);
		panel.gameObject.SetActiveRecursively(false);
	}
	
	/// <summary>
	/// Returns -1 until the first Show call.
	/// </summary>
	public int idx
	{
		get
		{
			return _idx;
		}
	}
}
