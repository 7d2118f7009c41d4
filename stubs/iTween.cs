// Stand-in for the iTween plug-in: MoveTo, ScaleTo and ColorTo set the target values at once
// (no tween runs); Hash builds the argument table.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public static Hashtable Hash(params object[] args)
	{
		Hashtable tbl = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) {
			tbl[args[i]] = args[i + 1];
		}
		return tbl;
	}

	// Sets the x and y given in the table.
	public static void MoveTo(GameObject target, Hashtable args)
	{
		Vector3 pos = target.transform.position;
		if (args.Contains("x")) {
			pos.x = Convert.ToSingle(args["x"]);
		}
		if (args.Contains("y")) {
			pos.y = Convert.ToSingle(args["y"]);
		}
		target.transform.position = pos;
	}

	// Sets the x and y scale given in the table.
	public static void ScaleTo(GameObject target, Hashtable args)
	{
		Vector3 scale = target.transform.localScale;
		if (args.Contains("x")) {
			scale.x = Convert.ToSingle(args["x"]);
		}
		if (args.Contains("y")) {
			scale.y = Convert.ToSingle(args["y"]);
		}
		target.transform.localScale = scale;
	}

	// Sets the colour of the target's GUITexture.
	public static void ColorTo(GameObject target, Hashtable args)
	{
		GUITexture gui = target.GetComponent<GUITexture>();
		if (gui != null && args.Contains("color")) {
			gui.color = (Color)args["color"];
		}
	}
}
