/*
 * Treats each child as an item and lays the children out in a line, itemSize apart; ActiveItems
 * keeps only the active ones. Items builds a new list in child order on every read.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 子物体即条目，按 itemSize 依次排开
/// </summary>
public class IceItemContainer : IceBehaviour, IItemLayer
{
    public Vector2 itemSize = new Vector2(0, 50);

    // IceScrollPanel 以 ItemSize 为条目间距的一半(可见数 = clip * 0.5 / ItemSize，终点 = ItemSize * 2 * 条目数)
    public Vector2 ItemSize { get { return itemSize * 0.5f; } }

    public List<Transform> Items
    {
        get
        {
            List<Transform> items = new List<Transform>();
            foreach (Transform item in transform)
            {
                items.Add(item);
            }
            return items;
        }
    }

    public List<Transform> ActiveItems
    {
        get { return Items.FindAll(item => item.gameObject.active); }
    }

    public void Reposition()
    {
        int i = 0;
        foreach (Transform item in Items)
        {
            // With itemSize (0, 50) the children go to y = 0, -50, -100 and keep their z; inactive
            // children also take a slot.
            item.localPosition = new Vector3(i * itemSize.x, -i * itemSize.y, item.localPosition.z);
            i++;
        }
    }
}
