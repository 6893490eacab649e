// Stand-in for the iTween asset: a tween puts its end value at once.
using System;
using System.Collections;
using UnityEngine;

public class iTween
{
    public enum EaseType { linear, easeOutCirc }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i < args.Length; i += 2) hash[args[i]] = args[i + 1];
        return hash;
    }

    /// <summary>
    /// Keys other than x, y, z and islocal, such as time, easing or a completion callback, are
    /// ignored here.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        if (args.ContainsKey("islocal") && (bool)args["islocal"]) t.localPosition = End(t.localPosition, args);
        else t.position = End(t.position, args);
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        target.transform.localScale = End(target.transform.localScale, args);
    }

    static Vector3 End(Vector3 v, Hashtable args)
    {
        if (args.ContainsKey("x")) v.x = Convert.ToSingle(args["x"]);
        if (args.ContainsKey("y")) v.y = Convert.ToSingle(args["y"]);
        if (args.ContainsKey("z")) v.z = Convert.ToSingle(args["z"]);
        return v;
    }
}
