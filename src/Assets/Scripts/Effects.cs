/*
 * Shows pooled visual effects chosen by an integer type. GetEffect takes an instance from
 * SafeObjPool or instantiates a prefab. Show places and activates it, and for a coin effect a 0.5
 * second tween ends by returning it to the pool through Recover.
 */
using System;
using UnityEngine;
using IceEngine.Utils;
using IceEngine;

public sealed class Effects {
	
	public const int E_COIN = 101;
	
	private const string COIN_FORMAT = "+{0}";
	
	private Effects() {
		
	}
	
	/// <summary>
	/// Returns null when the pool has nothing for the type and the switch has no case for it.
	/// </summary>
	public static GameObject GetEffect(int type) {
		GameObject effect = SafeObjPool<GameObject>.Get (type);
		if (effect == null) {
			switch (type) {
			case E_COIN: 
				effect = GameObject.Instantiate (Resources.Load ("Effects/E_COIN")) as GameObject;
				break;
			default :
				break;
			}
		}
		return effect;
	}
	
	/// <summary>
	/// Show Effects
	/// </summary>
	/// <param name="type">Type</param>
	/// <param name="position">position</param>
	/// <param name="args">other arg</param>
	public static void Show(int type, Vector3 position, params object[] args) {
		GameObject obj = GetEffect(type);
		obj.transform.position = position;
		obj.SetActiveRecursively(true);
		
		switch (type) {
			
			case E_COIN: {
				// The tween targets the position the object was just given, so it acts only as a
				// 0.5 second delay before Recover runs.
				Go.to(obj.transform, 0.5f, new GoTweenConfig()
					.position(position, false)
					.onComplete(delegate(AbstractGoTween c) {
						Recover(type, obj);
					}));
			}
			break;		
		}
	}
	
	
	/// <summary>
	/// Recover effect
	/// </summary>
	/// <param name="type"></param>
	/// <param name="obj"></param>
	public static void Recover(int type, GameObject obj) {
		// Deactivated before pooling, so a reused instance stays hidden until Show activates it
		// again.
		obj.SetActiveRecursively (false);
		SafeObjPool<GameObject>.Add (type, obj);
	}
	

}
