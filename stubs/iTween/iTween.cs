// Stands in for iTween (tweening plug-in): MoveTo and PunchScale really move or punch-scale an object over time; each tween is an iTween component until it ends.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour {
	public enum EaseType { linear, easeInCubic }

	Hashtable args;
	bool punch, local, began;
	float time, waited, t;
	Vector3 from, to;

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Keys used: position or x/y, time (default 1), delay, easetype, islocal (default world).</summary>
	public static void MoveTo(GameObject target, Hashtable args) => target.AddComponent<iTween>().args = args;

	public static void PunchScale(GameObject target, Vector3 amount, float time) {
		var tween = target.AddComponent<iTween>();
		tween.args = Hash("amount", amount, "time", time);
		tween.punch = true;
	}

	public static int Count(GameObject target) => target.GetComponents<iTween>().Length;

	float Arg(string key, float defaultValue) => args.ContainsKey(key) ? Convert.ToSingle(args[key]) : defaultValue;

	void Update() {
		if (!began) {
			time = Arg("time", 1);
			if ((waited += Time.deltaTime) < Arg("delay", 0)) return;
			began = true;
			local = args["islocal"] is true;
			from = punch ? transform.localScale : local ? transform.localPosition : transform.position;
			to = args["position"] is Vector3 p ? p : new Vector3(Arg("x", from.x), Arg("y", from.y), from.z);
		}
		t = time > 0 ? Math.Min(1, t + Time.deltaTime / time) : 1;
		if (punch) {
			// iTween's punch: a sine shake that dies away and ends where it began
			transform.localScale = from + (Vector3)args["amount"] * (t < 1 ? MathF.Pow(2, -10 * t) * MathF.Sin(t * 2 * MathF.PI / 0.3f) : 0);
		} else {
			float e = args["easetype"] is EaseType.easeInCubic ? t * t * t : t;
			if (local) transform.localPosition = from + (to - from) * e;
			else transform.position = from + (to - from) * e;
		}
		if (t >= 1) Destroy(this);
	}
}
