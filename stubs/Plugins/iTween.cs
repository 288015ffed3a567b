// Working replacement for the iTween tweening library: ValueTo of a float or Vector2 on game time, written from what the scripts call.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutExpo,
        easeInOutSine,
        easeInOutQuad
    }

    private Hashtable args;
    private float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[((string)args[i]).ToLowerInvariant()] = args[i + 1];
        }
        return hash;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        target.AddComponent<iTween>().args = args;
    }

    private void Update()
    {
        if (args == null)
        {
            return;
        }
        elapsed += Time.deltaTime;
        // Only time, from, to, easetype, onupdate, oncomplete and their target keys are read;
        // iTween's delay, looptype and ignoretimescale are ignored here.
        float time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        float p = time <= 0f ? 1f : Math.Min(1f, elapsed / time);
        float e = p >= 1f ? 1f : Ease(p);
        object from = args["from"], to = args["to"], value;
        if (from is Vector2 a)
        {
            var b = (Vector2)to;
            value = new Vector2(a.x + (b.x - a.x) * e, a.y + (b.y - a.y) * e);
        }
        else
        {
            float f = Convert.ToSingle(from);
            value = f + (Convert.ToSingle(to) - f) * e;
        }
        if (args["onupdate"] is string update)
        {
            Engine.Send(args["onupdatetarget"] as GameObject ?? gameObject, update, value);
        }
        if (p >= 1f)
        {
            if (args["oncomplete"] is string complete)
            {
                Engine.Send(args["oncompletetarget"] as GameObject ?? gameObject, complete);
            }
            args = null;
            Destroy(this);
        }
    }

    private float Ease(float t)
    {
        object ease = args["easetype"];
        // Only these four curves exist here, and any other name makes Enum.Parse throw, while
        // iTween offers many more.
        EaseType type = ease is EaseType et ? et : ease is string s ? (EaseType)Enum.Parse(typeof(EaseType), s, true) : EaseType.easeOutExpo;
        switch (type)
        {
            case EaseType.linear:
                return t;
            case EaseType.easeInOutSine:
                return (float)(0.5 - 0.5 * Math.Cos(Math.PI * t));
            case EaseType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            default:
                return (float)(1.0 - Math.Pow(2.0, -10.0 * t));
        }
    }
}
