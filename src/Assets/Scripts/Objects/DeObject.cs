/*
 * Wraps a scene object's Transform so game code can move it, toggle it and reach its components
 * without holding the GameObject. Each position setter reads the world or local position, changes
 * one axis and writes it back to the same space, so the other two axes keep their values. After
 * Dispose only active still works, reporting false, while the other members dereference the now
 * null transform.
 */
using System;
using UnityEngine;

/// <summary>
/// 包装一个场景物体的游戏对象
/// </summary>
public abstract class DeObject : IDisposable
{
    protected DeObject(Transform trans)
    {
        transform = trans;
    }

    public Transform transform { get; set; }

    public bool active
    {
        get { return transform != null && transform.gameObject.active; }
    }

    public virtual void SetActiveRecursively(bool value, bool recursively = true)
    {
        if (recursively)
        {
            transform.gameObject.SetActiveRecursively(value);
        }
        else
        {
            // Only this object's own flag changes; its children keep theirs.
            transform.gameObject.active = value;
        }
    }

    public virtual void Dispose()
    {
        // Drops the reference only; the GameObject stays in the scene.
        transform = null;
    }

    public T GetComponent<T>() where T : Component
    {
        return transform.GetComponent<T>();
    }

    public T AddComponent<T>() where T : Component
    {
        return transform.gameObject.AddComponent<T>();
    }

    public float GetX(bool isLocal)
    {
        return isLocal ? transform.localPosition.x : transform.position.x;
    }

    public float GetZ(bool isLocal)
    {
        return isLocal ? transform.localPosition.z : transform.position.z;
    }

    public void SetX(float value, bool isLocal)
    {
        Vector3 p = isLocal ? transform.localPosition : transform.position;
        p.x = value;
        SetPosition(p, isLocal);
    }

    public void SetY(float value, bool isLocal)
    {
        Vector3 p = isLocal ? transform.localPosition : transform.position;
        p.y = value;
        SetPosition(p, isLocal);
    }

    public void SetZ(float value, bool isLocal)
    {
        Vector3 p = isLocal ? transform.localPosition : transform.position;
        p.z = value;
        SetPosition(p, isLocal);
    }

    private void SetPosition(Vector3 p, bool isLocal)
    {
        if (isLocal)
        {
            transform.localPosition = p;
        }
        else
        {
            transform.position = p;
        }
    }
}
