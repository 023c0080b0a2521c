// Stand-in for the iTween tweening library: value tweens that call methods of their object by name.
// It is a plain working replacement: a tween is an iTween component on its target object, advanced by
// the frame time in Update, so it freezes while its object is inactive and ends with it.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeOutCirc,
        easeInOutCirc,
        easeInOutQuint,
        easeOutBack,
        easeInOutQuart,
        easeOutElastic
    }

    // Every tween that has not ended yet, for Stop(), Pause() and Resume().
    private static readonly List<iTween> tweens = new List<iTween>();

    private float from;
    private float to;
    private float time;
    private string onupdate;
    private string oncomplete;
    private EaseType easeType;
    private float elapsed;
    private bool paused;
    private bool done;

    // Pairs of key and value: Hash("from", 0f, "to", 1f, ...).
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            hash[args[i]] = args[i + 1];
        }
        return hash;
    }

    // Tweens a number from "from" to "to" over "time" seconds with "easetype", sending "onupdate" with
    // the value each frame and "oncomplete" once at the end to the target.
    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = Convert.ToSingle(args["from"]);
        tween.to = Convert.ToSingle(args["to"]);
        tween.time = Convert.ToSingle(args["time"]);
        tween.onupdate = args["onupdate"] as string;
        tween.oncomplete = args["oncomplete"] as string;
        if (args["easetype"] != null)
        {
            tween.easeType = (EaseType)args["easetype"];
        }
        tweens.Add(tween);
    }

    // Stops every tween.
    public static void Stop()
    {
        foreach (iTween tween in tweens.ToArray())
        {
            tween.End();
        }
    }

    // Stops the tweens of one object.
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.End();
        }
    }

    public static void Pause()
    {
        foreach (iTween tween in tweens)
        {
            tween.paused = true;
        }
    }

    public static void Resume()
    {
        foreach (iTween tween in tweens)
        {
            tween.paused = false;
        }
    }

    private void End()
    {
        if (done)
        {
            return;
        }
        done = true;
        tweens.Remove(this);
        Destroy(this);
    }

    private void OnDestroy()
    {
        tweens.Remove(this);
    }

    private void Update()
    {
        if (done || paused)
        {
            return;
        }

        elapsed += Time.deltaTime;
        float t = time > 0f ? elapsed / time : 1f;
        if (t > 1f)
        {
            t = 1f;
        }

        float value = from + (to - from) * Ease(easeType, t);
        if (t >= 1f)
        {
            End();
        }
        if (onupdate != null)
        {
            gameObject.SendMessage(onupdate, value);
        }
        if (t >= 1f && oncomplete != null)
        {
            gameObject.SendMessage(oncomplete);
        }
    }

    // The share of the way from "from" to "to" at time t in [0, 1].
    private static float Ease(EaseType type, float t)
    {
        switch (type)
        {
            case EaseType.easeOutCirc:
                return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
            case EaseType.easeInOutCirc:
                if (t < 0.5f)
                {
                    return (float)(1 - Math.Sqrt(1 - 4 * t * t)) / 2;
                }
                return (float)(Math.Sqrt(1 - Math.Pow(2 - 2 * t, 2)) + 1) / 2;
            case EaseType.easeInOutQuint:
                if (t < 0.5f)
                {
                    return (float)(16 * Math.Pow(t, 5));
                }
                return (float)(1 - Math.Pow(2 - 2 * t, 5) / 2);
            case EaseType.easeOutBack:
            {
                const double c1 = 1.70158;
                double u = t - 1;
                return (float)(1 + (c1 + 1) * u * u * u + c1 * u * u);
            }
            case EaseType.easeInOutQuart:
                if (t < 0.5f)
                {
                    return (float)(8 * Math.Pow(t, 4));
                }
                return (float)(1 - Math.Pow(2 - 2 * t, 4) / 2);
            case EaseType.easeOutElastic:
                if (t <= 0f)
                {
                    return 0f;
                }
                if (t >= 1f)
                {
                    return 1f;
                }
                return (float)(Math.Pow(2, -10 * t) * Math.Sin((10 * t - 0.75) * (2 * Math.PI / 3)) + 1);
            case EaseType.linear:
            default:
                return t;
        }
    }
}
