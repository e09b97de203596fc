// Stand-in for the GoKit tween plug-in: own code written from the game's calls, not GoKit's.
// Tweens run on the host's frames from the value at the tween's start to the end value, then call onComplete.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Only these six ease types exist here, while GoKit's own GoEaseType also has others such as the
/// sine and quad eases.
/// </summary>
public enum GoEaseType { Linear, CubicIn, CubicOut, BackIn, BackOut, BounceOut }

public abstract class AbstractGoTween
{
    public object target { get; protected set; }
    public float duration { get; protected set; }
    public float elapsed { get; protected set; }
}

public sealed class GoTween : AbstractGoTween
{
    private readonly GoTweenConfig config;

    internal GoTween(object target, float duration, GoTweenConfig config)
    {
        this.target = target;
        this.duration = duration;
        this.config = config;
        foreach (GoTweenConfig.Property p in config.properties) p.Prepare(target);
    }

    /// <summary>Moves the tween on; true once it has finished.</summary>
    internal bool Tick(float deltaTime)
    {
        elapsed += deltaTime;
        float t = duration <= 0 ? 1f : Math.Min(1f, elapsed / duration);
        float eased = Ease(config.easeType, t);
        foreach (GoTweenConfig.Property p in config.properties) p.Apply(target, eased);
        if (t < 1f) return false;
        if (config.complete != null) config.complete(this);
        return true;
    }

    private static float Ease(GoEaseType type, float t)
    {
        const float s = 1.70158f;
        switch (type)
        {
            case GoEaseType.CubicIn: return t * t * t;
            case GoEaseType.CubicOut: return 1 - (1 - t) * (1 - t) * (1 - t);
            case GoEaseType.BackIn: return t * t * ((s + 1) * t - s);
            case GoEaseType.BackOut: t -= 1; return t * t * ((s + 1) * t + s) + 1;
            case GoEaseType.BounceOut:
                if (t < 1 / 2.75f) return 7.5625f * t * t;
                if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
            default: return t;
        }
    }
}

public sealed class GoTweenConfig
{
    internal readonly List<Property> properties = new List<Property>();
    internal GoEaseType easeType = GoEaseType.Linear;
    internal Action<AbstractGoTween> complete;

    public GoTweenConfig position(Vector3 endValue, bool isRelative = false) { return Vector("position", endValue, isRelative); }
    public GoTweenConfig localPosition(Vector3 endValue, bool isRelative = false) { return Vector("localPosition", endValue, isRelative); }
    public GoTweenConfig scale(float endValue, bool isRelative = false) { return Vector("localScale", new Vector3(endValue, endValue, endValue), isRelative); }
    public GoTweenConfig eulerAngles(Vector3 endValue, bool isRelative = false) { return Vector("eulerAngles", endValue, isRelative); }

    public GoTweenConfig floatProp(string propertyName, float endValue, bool isRelative = false)
    {
        properties.Add(new Property { name = propertyName, end = new Vector3(endValue, 0, 0), relative = isRelative, isFloat = true });
        return this;
    }

    public GoTweenConfig setEaseType(GoEaseType easeType) { this.easeType = easeType; return this; }
    public GoTweenConfig onComplete(Action<AbstractGoTween> onComplete) { complete = onComplete; return this; }

    private GoTweenConfig Vector(string name, Vector3 end, bool isRelative)
    {
        properties.Add(new Property { name = name, end = end, relative = isRelative });
        return this;
    }

    /// <summary>A float or Vector3 property or field of the target, found by name.</summary>
    internal sealed class Property
    {
        public string name;
        public Vector3 start, end;
        public bool relative, isFloat;
        private PropertyInfo property;
        private FieldInfo field;

        public void Prepare(object target)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            property = target.GetType().GetProperty(name, flags);
            if (property == null) field = target.GetType().GetField(name, flags);
            if (property == null && field == null)
            {
                Debug.LogWarning("GoKit: " + target.GetType().Name + " has no member '" + name + "'");
                return;
            }
            object v = property != null ? property.GetValue(target) : field.GetValue(target);
            start = isFloat ? new Vector3(Convert.ToSingle(v), 0, 0) : (Vector3)v;
            if (relative) end = start + end;
        }

        public void Apply(object target, float t)
        {
            if (property == null && field == null) return;
            Vector3 v = start + (end - start) * t;
            object value = isFloat ? (object)v.x : v;
            if (property != null) property.SetValue(target, value);
            else field.SetValue(target, value);
        }
    }
}

public static class Go
{
    private static readonly List<GoTween> tweens = new List<GoTween>();
    private static GoKitDriver driver;

    public static GoTween to(object target, float duration, GoTweenConfig config)
    {
        if (!driver)
        {
            tweens.Clear();
            GameObject go = new GameObject("GoKit");
            UnityEngine.Object.DontDestroyOnLoad(go);
            driver = go.AddComponent<GoKitDriver>();
        }
        GoTween tween = new GoTween(target, duration, config);
        tweens.Add(tween);
        return tween;
    }

    public static void killAllTweensWithTarget(object target)
    {
        tweens.RemoveAll(t => ReferenceEquals(t.target, target));
    }

    internal static void Tick(float deltaTime)
    {
        foreach (GoTween t in tweens.ToArray())
        {
            if (!tweens.Contains(t)) continue;
            UnityEngine.Object o = t.target as UnityEngine.Object;
            if (!ReferenceEquals(o, null) && !o) { tweens.Remove(t); continue; }
            if (t.Tick(deltaTime)) tweens.Remove(t);
        }
    }
}

/// <summary>The behaviour that moves the tweens each frame; made once and kept across level loads.</summary>
public sealed class GoKitDriver : MonoBehaviour
{
    void Update() { Go.Tick(Time.deltaTime); }
}

public static class GoKitTweenExtensions
{
    public static GoTween eulerAnglesTo(this Transform self, float duration, Vector3 endValue, bool isRelative = false)
    {
        return Go.to(self, duration, new GoTweenConfig().eulerAngles(endValue, isRelative));
    }
}
