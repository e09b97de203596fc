using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 可被 IceScrollPanel 滚动的内容层
/// </summary>
public interface IItemLayer
{
    Vector2 ItemSize { get; }
    List<Transform> ActiveItems { get; }
}
