/*
 * A road segment that pools itself: Init records its start position and adds it to the pool under
 * key 400 plus idx, Reset restores that position, and Dispose deactivates it and returns it to the
 * pool.
 */
using System;
using UnityEngine;
using IceEngine.Utils;

/// <summary>
/// 管理地面
/// </summary>
public class SceneObject : MonoBehaviour, IDisposable
{
    /// <summary>
    /// Indexed by idx, so idx must be below MAX_SCENE_NUM.
    /// </summary>
    static Vector3[] InitPositions = new Vector3[Global.MAX_SCENE_NUM];

    public int idx;

    private float _width;
    public float Width {
        get {
            // Measured from the mesh bounds on first use and cached; a zero or negative width is
            // measured again.
            if (_width <= 0){
                _width = gameObject.GetComponent<MeshRenderer>().bounds.size.z;
            }
            return _width;
        }
    }
    private void Awake(){
        enabled = false;
    }

    public void Init(){
        enabled = false;
        gameObject.SetActiveRecursively(false);
        SafeObjPool<SceneObject>.Add(400+idx, this);
        InitPositions[idx]=transform.position;
    }
    public void Reset(){
        transform.position=InitPositions[idx];
    }

    public void Dispose(){
        gameObject.SetActiveRecursively(false);
        SafeObjPool<SceneObject>.Add(400+idx, this);
    }
}
