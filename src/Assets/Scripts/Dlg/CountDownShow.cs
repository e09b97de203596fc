/*
 * Runs the pre-race countdown: a hint slides in and the player taps. The hint then slides out, and
 * each object in nums pops in and fades out in turn. After the last one the popup hides and sends
 * startGame. The component stays disabled while the hint slides in, so Update ignores taps until
 * the hint has arrived.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IceEngine.Patterns;
using IceEngine.Interfaces;
using IceEngine.Utils;

public class CountDownShow : BasePopupUI {
	/// <summary>
	/// Static and saved only on the first Show, so every later show slides the hint back to where
	/// it stood the first time.
	/// </summary>
	private static Vector3 hintOriginalPos;
	private Transform hint;
	public List<GameObject> nums;
	private bool startCountDown;

	public CountDownShow() {
	}

	private static bool isSavedOriginalPos = false;
    public override void Show() {
		base.Show();

        enabled = false;
		Transform t = transform;
		hint = t.FindChild("Hint");
		if (!isSavedOriginalPos) {
			isSavedOriginalPos = true;
			hintOriginalPos = hint.position;
		}
		hint.position = new Vector3(1500, hintOriginalPos.y, 0);
		Go.to(hint, 0.4f, new GoTweenConfig().position(hintOriginalPos).setEaseType(GoEaseType.BackOut).onComplete((c) => {
			enabled = true;
            Vector3 pos = hint.position;
            pos.z--;
            hint.position  = pos;
		}));
		foreach (GameObject go in nums) {
			go.SetActiveRecursively(false);
		}
	}

    public override void Hide() {
        base.Hide();
        Facade.Instance.SendNotification("startGame");
        startCountDown = false;
    }

    void Update() {
        // Turns the popup's parent back on in any frame where it is off.
        if (!parentEnabled) {
            parentEnabled = true;
        }
		// startCountDown makes the first tap the only one that counts, until Hide clears the flag.
		if (!Global.m_gamePause && !startCountDown && Input.GetMouseButtonDown(0)) {
			StartCountDown();
		}
	}

	void StartCountDown() {
		startCountDown = true;
		Go.to(hint, 0.3f, new GoTweenConfig().position(new Vector3(-2000, hint.position.y, 0)).setEaseType(GoEaseType.BackIn).onComplete((c) => {
			ShowNum(0);
            Facade.Instance.SendNotification("playSound", "start");
		}));
	}

	/// <summary>
	/// Steps through nums by index, and nums needs at least one entry. With three entries it shows
	/// 0, 1 and 2 in turn and then calls Hide. The bounce tween targets the number's own current
	/// position.
	/// </summary>
	void ShowNum(int idx) {
		nums[idx].SetActiveRecursively(true);
		Transform trans = nums[idx].transform;
		Vector3 pos = trans.position;
		UISprite sp = trans.GetComponent<UISprite>();
		sp.alpha = 1;
		Go.to(trans, 0.6f, new GoTweenConfig().position(pos).setEaseType(GoEaseType.BounceOut).onComplete((c) => {
			Go.to(sp, 0.3f, new GoTweenConfig().floatProp("alpha", 0f).onComplete((cc) => {
				trans.gameObject.SetActiveRecursively(false);
				if (++idx < nums.Count) {
					ShowNum(idx);
				} else {
					Hide();
				}
			}));
		}));
	}
}
