/*
 * Displays an integer with digit GameObjects. The constructor instantiates one hidden copy of each
 * digit prefab for the chosen color, in digit order. DrawNumeric converts each character of the
 * number to a list index, activates that digit, parents it under the target and lays the digits
 * out left to right by scale width.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class Numeric {


	/// <summary>
	/// Character code of '0'; subtracting it maps the characters '0' to '9' onto list indices 0 to
	/// 9.
	/// </summary>
	private const int CHAR_VALUE_START = 48;

	/// <summary>
	/// Position i holds the instance made from entry i of the color's prefab array, so the index
	/// equals the digit.
	/// </summary>
	private List<GameObject> list_number;

	/// <summary>
	/// Init the numerice.
	/// </summary>
	/// <param name="_type">Type.</param>
	public Numeric (NumericType _type)
	{
		InitNumber (_type);
	}


	public void InitNumber (NumericType _type)
	{
		// Rebuilt on each call; a type with no case leaves the list empty.
		list_number = new List<GameObject> ();
		switch (_type) {
		
		case NumericType.ITEM_NUMBER_BIG_BLACK:
			
			for (int i = 0; i < ItemList.Instance.list_number_big_black.Length; i++) {
				
				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
				list_number.Add (Num);
				
			}
			break;
			
		case NumericType.ITEM_NUMBER_BIG_RED:
			
			for (int i = 0; i < ItemList.Instance.list_number_big_red.Length; i++) {
				
				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
				list_number.Add (Num);
				
			}
			break;
			
		case NumericType.ITEM_NUMBER_DARK_YELLOW:
			
			for (int i = 0; i < ItemList.Instance.list_number_dark_yellow.Length; i++) {
				
				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
				list_number.Add (Num);
				
			}
			break;
			
		case NumericType.ITEM_NUMBER_LIGHT_YELLOW:
			
			for (int i = 0; i < ItemList.Instance.list_number_light_yellow.Length; i++) {

				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
					list_number.Add (Num);

			}

			break;

		case NumericType.ITEM_NUMBER_GRAY:
			
			for (int i = 0; i < ItemList.Instance.list_number_gray.Length; i++) {
				
				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
				list_number.Add (Num);
				
			}

			break;

		case NumericType.ITEM_NUMBER_GREEN:
			
			for (int i = 0; i < ItemList.Instance.list_number_green.Length; i++) {
				
				GameObject numberGo = ItemList.Instance.GetNumericObj (_type, i);
				GameObject Num = GameObject.Instantiate (numberGo) as GameObject;
				list_number.Add (Num);
				
			}
			break;
			
		}


			// Every instance starts hidden until DrawNumeric activates the digits it needs.
			for (int i = 0; i < list_number.Count; i++) {
				
				list_number [i].SetActiveRecursively (false);
				
			}

	
	}
	
	/// <summary>
	/// Draws the numeric.
	/// </summary>
	/// <param name="_number">Number.</param>
	/// <param name="_parent">Parent.</param>
	/// <param name="_type">Type.</param>
	public void DrawNumeric (int _number, GameObject _parent, NumericType _type)
	{
		string _numStr = _number.ToString ();
		
		char[] _numCharArr = _numStr.ToCharArray ();
		
		float _positionX = 0;
		
		float _positionY = 0;
		
		float _positionZ = 0;
		
		for (int i = 0; i < list_number.Count; i++) {
			
			list_number [i].SetActiveRecursively (false);
			
		}
		
		for (int i = 0; i < _numCharArr.Length; i++) {

			Debug.Log("_numCharArr============"+_numCharArr[i]);
			
			// Example: '7' has code 55, and 55 - 48 = 7 selects the instance for digit 7.
			int _numCharArrConvertNum = (int)_numCharArr [i];
			
			_numCharArrConvertNum -= CHAR_VALUE_START;
			
			list_number [_numCharArrConvertNum].SetActiveRecursively (true);
			
			// Saved before reparenting and restored after, because assigning transform.parent
			// keeps the world scale and changes localScale.
			Vector3 _localScale = list_number [_numCharArrConvertNum].transform.localScale;

			Debug.Log("_localScale111==="+_localScale+"position=="+list_number [_numCharArrConvertNum].transform.position);

			GameObject obj = list_number [_numCharArrConvertNum];
			
			obj.transform.parent = _parent.transform;
			
			obj.transform.localScale = _localScale;

			Debug.Log("_localScale111=22222="+obj.transform.localScale+"position=="+obj.transform.position);
			
			float x = obj.transform.localScale.x;
			
			// Each digit sits one scale width to the right of the previous one; with scale x 0.5
			// the digits land at 0, 0.5 and 1.0.
			_positionX = (x * i );
			
			obj.transform.localPosition = new Vector3 (_positionX, _positionY, _positionZ);
			
		}
		
	}

}
