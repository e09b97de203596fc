/*
 * Gives the object for a digit in one of six colours: GetNumericObj picks one of the six arrays by
 * NumericType and indexes it. Instance looks an ItemList up in the scene on first use and keeps
 * it, searching again whenever the kept one compares equal to null.
 */
using UnityEngine;

public enum NumericType
{
    ITEM_NUMBER_BIG_BLACK,
    ITEM_NUMBER_BIG_RED,
    ITEM_NUMBER_DARK_YELLOW,
    ITEM_NUMBER_LIGHT_YELLOW,
    ITEM_NUMBER_GRAY,
    ITEM_NUMBER_GREEN
}

/// <summary>
/// 各色数字 0-9 的物体
/// </summary>
public class ItemList : MonoBehaviour
{
    public GameObject[] list_number_big_black;
    public GameObject[] list_number_big_red;
    public GameObject[] list_number_dark_yellow;
    public GameObject[] list_number_light_yellow;
    public GameObject[] list_number_gray;
    public GameObject[] list_number_green;

    private static ItemList _instance;
    public static ItemList Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType(typeof(ItemList)) as ItemList;
            }
            return _instance;
        }
    }

    /// <summary>
    /// idx indexes the array directly, so a value outside its length throws
    /// IndexOutOfRangeException; green and any value not named above both fall to the green array.
    /// </summary>
    public GameObject GetNumericObj(NumericType type, int idx)
    {
        switch (type)
        {
            case NumericType.ITEM_NUMBER_BIG_BLACK: return list_number_big_black[idx];
            case NumericType.ITEM_NUMBER_BIG_RED: return list_number_big_red[idx];
            case NumericType.ITEM_NUMBER_DARK_YELLOW: return list_number_dark_yellow[idx];
            case NumericType.ITEM_NUMBER_LIGHT_YELLOW: return list_number_light_yellow[idx];
            case NumericType.ITEM_NUMBER_GRAY: return list_number_gray[idx];
            default: return list_number_green[idx];
        }
    }
}
