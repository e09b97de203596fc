/*
 * Spins a reel of Items downward like a slot machine and stops it on a chosen item. Start links
 * the Items into a chain of MoveItem nodes stacked ItemHeight apart. StartRoll sets the speed, the
 * per-frame slowdown and the stop index. Update then moves every node each frame and wraps the
 * lowest one to the top. Once the speed has fallen to StopSpeed, it waits for the chosen item to
 * reach y = 0, snaps the layout and calls onComplete.
 */
using UnityEngine;

using System;

[ExecuteInEditMode()]
[AddComponentMenu("IceEngine/UI/NGUI/IceSlot")]
public class IceSlot : MonoBehaviour {

    public float StartSpeed = 60f;
    public float Duration = 5f;
    public Vector3 ItemOffset = Vector3.zero;
    public float ItemHeight;
    public float StopSpeed = 6f;        // 平均值

    public Transform[] Items;
    public float[] Rates;
    public bool Reposition;

    private int stopIdx = -1;                   // 结果对应的items的索引
    private MoveItem Item;
    private Action onComplete;
    private bool HasStart;
    private float speed;
    private float speedAcc;

    /// <summary>
    /// Builds the chain in array order, so each node's Id is its index in Items and in Rates; with
    /// no Items it returns before touching Item. Duration is raised to at least 1.
    /// </summary>
    void Start() {
        if (Items == null || Items.Length == 0)
        {
            return;
        }
        int idx = 0;
        Item = null;
        MoveItem mi = null;
        foreach (Transform t in Items)
        {
            mi = new MoveItem(t, idx++, ItemHeight, ItemOffset);
            if (Item != null)
            {
                Item.Next = mi;
                mi.Prev = Item;
            }
            Item = mi;
        }
        Duration = Duration < 1 ? 1 : Duration;
        Item = Item.First;
        Item.Reset();
    }

    void Update() {
        // Setting Reposition rebuilds the chain and layout on the next frame, then clears the
        // flag.
        if (Reposition)
        {
            Start();
            Reposition = false;
        }

        if (HasStart)
        {
            // Walks from the topmost node down to the head, moving each by speed units per frame,
            // not scaled by frame time. Once the head is below -ItemHeight, it is relinked after
            // the last node so the reel wraps.
            Item = Item.Last;
            Item.Move(speed);
            while (Item.Prev != null)
            {
                Item = Item.Prev;
                Item.Move(speed);
                if (Item.Trans.localPosition.y < -ItemHeight)
                {
                    Item.MoveToLast();
                    break;
                }
            }
            // Above StopSpeed the speed drops by speedAcc each frame; after that it stays at
            // StopSpeed while the stop check runs.
            if (speed > StopSpeed)
            {
                speed -= speedAcc;
            }
            else
            {
                Item = Item.First;

                // take a bug :: 由于更改了偏移量，必须比较大，所以拿原始坐标轴加速度做临界判断，另只需要计算根节点的临界判断即可
                if (Item.Id == stopIdx)
                {
                    Vector3 p = Item.Trans.localPosition;
                    float sp = StopSpeed;
                    // Nodes move StopSpeed per frame and this window is 2 × StopSpeed wide, so the
                    // chosen node cannot step over it: with StopSpeed 6, a node at y 8 lands at 2
                    // and is snapped to 0.
                    if (p.y <= sp && p.y >= -sp)
                    {
                        p.y = 0;
                        Item.Trans.localPosition = p;
                        Item.Reset();
                        HasStart = false;

                        if (onComplete != null)
                        {
                            onComplete();
                        }
                    }
                    speed = sp;
                }
                else
                {
                    speed = StopSpeed;
                }
            }
        }
    }

    /// <summary>
    /// A negative Speed means StartSpeed, and a negative idx draws the stop item by Rates; returns
    /// the chosen index. The slowdown uses this frame's deltaTime: speed 60, deltaTime 0.02 and
    /// Duration 5 give 60 × 0.02 / 4 = 0.3 per frame, so falling to StopSpeed 6 takes 54 / 0.3 =
    /// 180 frames.
    /// </summary>
    public int StartRoll(float Speed = -1, Action onComplete = null, int idx = -1) {
        this.speed = Speed < 0 ? StartSpeed : Speed;
        this.onComplete = onComplete;

        // 减速度 = 线速度 * 时间 / 次数
        speedAcc = this.speed * Time.deltaTime / (Duration - 1);

        // Weighted draw: rand in [0, 1] is compared with the running total of Rates. Example:
        // Rates {0.2, 0.5, 0.3} and rand 0.6 give totals 0.2 then 0.7, so idx is 1.
        if (idx < 0)
        {
            float rand = UnityEngine.Random.Range(0f, 1f);
            float total = 0;
            int cur = 0;
            foreach (float rate in Rates)
            {
                total += rate;
                if (rand <= total)
                {
                    idx = cur;
                    break;
                }
                ++cur;
            }
        }
        stopIdx = idx;
        HasStart = true;

        return stopIdx;
    }
}

/// <summary>
/// One node of the reel's doubly linked chain; the head, whose Prev is null, is the node at the
/// bottom.
/// </summary>
class MoveItem
{
    public int Id;
    public Transform Trans;
    public MoveItem Next;       // 向下移动的下一个(往上)
    public MoveItem Prev;       // 向上移动的下一个(往下)
    public float Height;
    public Vector3 Offset;      // 偏移量display

    public MoveItem(Transform trans, int id, float height, Vector3 offset)
    {
        Trans = trans;
        Id = id;
        Height = height;
        Offset = offset;
    }

    /// <summary>
    /// Works from whichever node it is called on. The head goes to the local origin without Offset,
    /// and the j-th node after it to j × Height plus Offset. Example: Height 100 and Offset (0, 10,
    /// 0) give y 0, 110, 210.
    /// </summary>
    public void Reset() {
        MoveItem item = this.First;
        item.Trans.localPosition = Vector3.zero;
        int j = 0;
        while (item.Next != null)
        {
            item = item.Next;
            item.Trans.localPosition = new Vector3(0, ++j * Height, 0) + Offset;
        }
    }

    public MoveItem First
    {
        get
        {
            MoveItem item = this;
            while (item.Prev != null)
            {
                item = item.Prev;
            }
            return item;
        }
    }

    public MoveItem Last
    {
        get
        {
            MoveItem item = this;
            while (item.Next != null)
            {
                item = item.Next;
            }

            return item;
        }
    }

    /// <summary>
    /// Acts only on the head and needs a Next node. The next node becomes the new head, and this
    /// node is appended after the old last node, one Height above it.
    /// </summary>
    public void MoveToLast()
    {
        if (Prev == null)
        {
            Prev = Last;
            Next.Prev = null;
            Next = null;

            Vector3 p = Prev.Trans.localPosition;
            p.y += Height;
            Trans.localPosition = p;
            
            Prev.Next = this;
        }
    }

    /// <summary>
    /// Translate moves in the transform's local space by speed units per call.
    /// </summary>
    public void Move(float speed)
    {
        Trans.Translate(Vector3.down * speed);
    }
}
