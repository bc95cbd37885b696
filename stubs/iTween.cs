// Stand-in for iTween: the tweens jump to their end values at once.
using System;
using System.Collections;
using UnityEngine;

public static class iTween
{
    public enum LoopType { none, loop, pingPong }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i].ToString().ToLowerInvariant()] = args[i + 1];
        return table;
    }

    // Sets the given x/y/z (or "position") of the position, local when "islocal" is true.
    public static void MoveTo(GameObject target, Hashtable args)
    {
        bool local = args["islocal"] is bool b && b;
        Transform t = target.transform;
        Vector3 p = Pick(args, "position", local ? t.localPosition : t.position);
        if (local) t.localPosition = p; else t.position = p;
    }

    // Sets the given x/y/z (or "scale") of the local scale.
    public static void ScaleTo(GameObject target, Hashtable args) => target.transform.localScale = Pick(args, "scale", target.transform.localScale);

    // Adds the amount (x/y/z or "amount", in turns) to the rotation.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        Vector3 turns = Pick(args, "amount", Vector3.zero);
        target.transform.Rotate(turns * 360f);
    }

    static Vector3 Pick(Hashtable args, string vectorKey, Vector3 v)
    {
        if (args[vectorKey] is Vector3 whole) v = whole;
        if (args["x"] != null) v.x = Convert.ToSingle(args["x"]);
        if (args["y"] != null) v.y = Convert.ToSingle(args["y"]);
        if (args["z"] != null) v.z = Convert.ToSingle(args["z"]);
        return v;
    }
}
