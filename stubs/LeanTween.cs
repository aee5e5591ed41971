// Stand-in for the LeanTween tween library.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Only six ease types exist here, while LeanTween's own enum names many more.
/// </summary>
public enum LeanTweenType
{
    linear,
    easeOutSine,
    easeInOutSine,
    easeOutBack,
    easeOutCubic,
    easeOutElastic,
}

/// <summary>
/// Tweens advance once a frame, driven by a hidden kept object made on the first tween (and again
/// after a fresh start destroyed it).
/// </summary>
public static class LeanTween
{
    /// <summary>
    /// The list grows without limit, unlike LeanTween, whose tweens come from a fixed-size pool
    /// that is set up at init.
    /// </summary>
    private static readonly List<LTDescr> _tweens = new List<LTDescr>();
    private static GameObject _runner;

    public static LTDescr value(float from, float to, float time) =>
        Add(new LTDescr(LTDescr.Kind.Value, null, from, to, time));

    public static LTDescr value(GameObject go, float from, float to, float time) =>
        Add(new LTDescr(LTDescr.Kind.Value, go, from, to, time));

    public static LTDescr scale(GameObject go, Vector3 to, float time) =>
        Add(new LTDescr(LTDescr.Kind.Scale, go, to, time));

    /// <summary>World position.</summary>
    public static LTDescr move(GameObject go, Vector3 to, float time) =>
        Add(new LTDescr(LTDescr.Kind.Move, go, to, time));

    /// <summary>World position y.</summary>
    public static LTDescr moveY(GameObject go, float to, float time) =>
        Add(new LTDescr(LTDescr.Kind.MoveY, go, 0, to, time));

    public static LTDescr moveLocalY(GameObject go, float to, float time) =>
        Add(new LTDescr(LTDescr.Kind.MoveLocalY, go, 0, to, time));

    /// <summary>Drops the object's tweens without completing them.</summary>
    public static void cancel(GameObject go)
    {
        if (ReferenceEquals(go, null))
            return;
        for (int i = _tweens.Count - 1; i >= 0; i--)
        {
            if (ReferenceEquals(_tweens[i].owner, go))
                Remove(_tweens[i]);
        }
    }

    internal static void Remove(LTDescr tween)
    {
        tween.removed = true;
        _tweens.Remove(tween);
    }

    private static LTDescr Add(LTDescr tween)
    {
        if (_runner == null)
        {
            // Tweens left from before a fresh start belong to a world that is gone.
            foreach (var old in _tweens)
                old.removed = true;
            _tweens.Clear();
            _runner = new GameObject("~LeanTween");
            UnityEngine.Object.DontDestroyOnLoad(_runner);
            _runner.AddComponent<Runner>();
        }
        _tweens.Add(tween);
        return tween;
    }

    /// <summary>Steps the tweens present at the start of the frame; ones made meanwhile wait a frame.</summary>
    private static void Advance()
    {
        foreach (var tween in _tweens.ToArray())
        {
            if (tween.removed)
                continue;
            if (tween.ownerDestroyed)
            {
                Remove(tween);
                continue;
            }
            tween.Step();
        }
    }

    private class Runner : MonoBehaviour
    {
        private void Update() => Advance();
    }
}

public class LTDescr
{
    /// <summary>
    /// Only value, scale, move, moveY and moveLocalY tweens can be made in this stub, while
    /// LeanTween also offers rotation, colour, alpha and others.
    /// </summary>
    internal enum Kind { Value, Scale, Move, MoveY, MoveLocalY }

    private const float BackOvershoot = 1.70158f;

    private readonly Kind _kind;
    private readonly GameObject _owner;
    private readonly bool _hasOwner;
    private readonly float _time;
    private readonly Vector3 _to;
    private Vector3 _from;
    private float _elapsed;
    private bool _started;
    private LeanTweenType _ease = LeanTweenType.linear;
    private AnimationCurve _curve;
    private Action<float> _onUpdate;
    private Action _onComplete;
    private bool _pingPong;
    private bool _ignoreTimeScale;

    internal bool removed;

    /// <summary>Float tweens keep their value in x.</summary>
    internal LTDescr(Kind kind, GameObject owner, float from, float to, float time)
        : this(kind, owner, new Vector3(to, 0, 0), time)
    {
        _from = new Vector3(from, 0, 0);
    }

    internal LTDescr(Kind kind, GameObject owner, Vector3 to, float time)
    {
        _kind = kind;
        _owner = owner;
        _hasOwner = !ReferenceEquals(owner, null);
        _to = to;
        _time = time;
    }

    internal GameObject owner => _owner;
    internal bool ownerDestroyed => _hasOwner && _owner == null;

    public LTDescr setEase(LeanTweenType ease) { _ease = ease; _curve = null; return this; }

    /// <summary>The curve at the linear 0..1 progress gives the eased fraction.</summary>
    public LTDescr setEase(AnimationCurve curve) { _curve = curve; return this; }

    public LTDescr setEaseOutBack() => setEase(LeanTweenType.easeOutBack);
    public LTDescr setEaseInOutSine() => setEase(LeanTweenType.easeInOutSine);
    public LTDescr setEaseOutCubic() => setEase(LeanTweenType.easeOutCubic);
    public LTDescr setEaseOutElastic() => setEase(LeanTweenType.easeOutElastic);

    /// <summary>Gets the current value each step (value, moveY and moveLocalY tweens).</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { _onUpdate = onUpdate; return this; }

    public LTDescr setOnComplete(Action onComplete) { _onComplete = onComplete; return this; }

    /// <summary>Back and forth forever; never completes.</summary>
    public LTDescr setLoopPingPong() { _pingPong = true; return this; }

    public LTDescr setIgnoreTimeScale(bool ignore) { _ignoreTimeScale = ignore; return this; }

    internal void Step()
    {
        if (!_started)
        {
            _started = true;
            if (_kind != Kind.Value)
                _from = Read();
        }

        _elapsed += _ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float fraction;
        if (_time <= 0)
            fraction = 1;
        else if (_pingPong)
        {
            _elapsed %= 2 * _time;
            float phase = _elapsed / _time;
            fraction = phase <= 1 ? phase : 2 - phase;
        }
        else
            fraction = Math.Min(_elapsed / _time, 1);

        if (fraction >= 1 && !_pingPong)
        {
            Apply(_to);
            LeanTween.Remove(this);
            _onComplete?.Invoke();
            return;
        }

        float eased = _curve != null ? _curve.Evaluate(fraction) : Ease(_ease, fraction);
        Apply(_from + (_to - _from) * eased);
    }

    private Vector3 Read()
    {
        var transform = _owner.transform;
        switch (_kind)
        {
            case Kind.Scale: return transform.localScale;
            case Kind.Move: return transform.position;
            case Kind.MoveY: return new Vector3(transform.position.y, 0, 0);
            default: return new Vector3(transform.localPosition.y, 0, 0);
        }
    }

    private void Apply(Vector3 v)
    {
        switch (_kind)
        {
            case Kind.Scale:
                _owner.transform.localScale = v;
                return;
            case Kind.Move:
                _owner.transform.position = v;
                return;
            case Kind.MoveY:
                var position = _owner.transform.position;
                position.y = v.x;
                _owner.transform.position = position;
                break;
            case Kind.MoveLocalY:
                var localPosition = _owner.transform.localPosition;
                localPosition.y = v.x;
                _owner.transform.localPosition = localPosition;
                break;
        }
        _onUpdate?.Invoke(v.x);
    }

    /// <summary>Penner's easing equations over 0..1.</summary>
    private static float Ease(LeanTweenType ease, float t)
    {
        switch (ease)
        {
            case LeanTweenType.easeOutSine:
                return (float)Math.Sin(t * Math.PI / 2);
            case LeanTweenType.easeInOutSine:
                return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
            case LeanTweenType.easeOutBack:
                t -= 1;
                return t * t * ((BackOvershoot + 1) * t + BackOvershoot) + 1;
            case LeanTweenType.easeOutCubic:
                t -= 1;
                return t * t * t + 1;
            case LeanTweenType.easeOutElastic:
                if (t <= 0 || t >= 1)
                    return t <= 0 ? 0 : 1;
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
            default:
                return t;
        }
    }
}
