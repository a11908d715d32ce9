// Small working replacement of the iTween tween script, written for this project: MoveTo moves the object and
// ValueTo calls "onupdate" on "onupdatetarget", over "time" seconds of frames with the named ease.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeInExpo, easeOutExpo }

    Hashtable args;
    bool moving;
    bool local;
    Vector3 from, to;
    float elapsed;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashtable = new Hashtable();
        for (int i = 0; i < args.Length; i += 2)
        {
            hashtable[args[i]] = args[i + 1];
        }
        return hashtable;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, true);
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, false);
    }

    /// <summary>
    /// Only the keys read in this class take effect: x, y, z, from, to, time, easetype, islocal,
    /// onupdate and onupdatetarget. iTween also honours keys such as delay, oncomplete and
    /// looptype, which are ignored here.
    /// </summary>
    static void Launch(GameObject target, Hashtable args, bool moving)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.moving = moving;
    }

    float Arg(string key, float defaultValue)
    {
        return args.Contains(key) ? Convert.ToSingle(args[key]) : defaultValue;
    }

    void Start()
    {
        local = args.Contains("islocal") && (bool)args["islocal"];
        if (moving)
        {
            from = local ? transform.localPosition : transform.position;
            to = new Vector3(Arg("x", from.x), Arg("y", from.y), Arg("z", from.z));
        }
        else
        {
            from.x = Arg("from", 0f);
            to.x = Arg("to", 0f);
        }
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = Math.Min(elapsed / Arg("time", 1f), 1f);
        if (moving)
        {
            Vector3 position = new Vector3(Ease(from.x, to.x, t), Ease(from.y, to.y, t), Ease(from.z, to.z, t));
            if (local)
            {
                transform.localPosition = position;
            }
            else
            {
                transform.position = position;
            }
        }
        else
        {
            ((GameObject)args["onupdatetarget"]).SendMessage((string)args["onupdate"], Ease(from.x, to.x, t));
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }

    float Ease(float start, float end, float t)
    {
        EaseType easeType = args.Contains("easetype") ? (EaseType)args["easetype"] : EaseType.easeOutExpo;
        if (t >= 1f)
        {
            return end;
        }
        if (easeType == EaseType.linear)
        {
            return start + (end - start) * t;
        }
        if (easeType == EaseType.easeInExpo)
        {
            return start + (end - start) * (float)Math.Pow(2, 10 * (t - 1));
        }
        return start + (end - start) * (1f - (float)Math.Pow(2, -10 * t));
    }
}
