// Stand-in for the tweening plugin (class iTween): tweens that really run over time. Each call adds
// an iTween component to the target; after its "delay" it advances each Update by "time" (or
// "speed"), applies the easing and moves, rotates or scales the transform, fades the renderers'
// material alpha, tweens an AudioSource's volume and pitch, or reports a value through "onupdate".
// At the end it sends "oncomplete" to "oncompletetarget" with "oncompleteparams". Also the path
// helpers (Catmull-Rom through the path's points).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween lives on its own component and runs in that component's Update: the delay counts down,
/// Begin takes the start values and ends a running tween of the same kind on the object, Apply sets
/// each frame's eased value, and Complete or Dispose removes the tween from the static list that
/// Stop and StopByName walk. Only move, scale, rotate-by, fade, audio and value tweens are offered,
/// far fewer kinds than the iTween class has.
/// </summary>
public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad,
		easeOutQuad,
		easeInOutQuad,
		easeInCubic,
		easeOutCubic,
		easeInOutCubic,
		easeInQuart,
		easeOutQuart,
		easeInOutQuart,
		easeInQuint,
		easeOutQuint,
		easeInOutQuint,
		easeInSine,
		easeOutSine,
		easeInOutSine,
		easeInExpo,
		easeOutExpo,
		easeInOutExpo,
		easeInCirc,
		easeOutCirc,
		easeInOutCirc,
		linear,
		spring,
		easeInBounce,
		easeOutBounce,
		easeInOutBounce,
		easeInBack,
		easeOutBack,
		easeInOutBack,
		easeInElastic,
		easeOutElastic,
		easeInOutElastic
	}

	enum Kind
	{
		Move,
		Scale,
		Rotate,
		Fade,
		Audio,
		Value
	}

	static readonly List<iTween> s_tweens = new List<iTween>();

	static iTween()
	{
		Engine.ResetHooks.Add(s_tweens.Clear);
	}

	Hashtable m_args;
	Kind m_kind;
	string m_name;
	bool m_from;
	float m_time = 1f;
	float m_delay;
	EaseType m_ease = EaseType.easeOutExpo;
	float m_elapsed;
	bool m_started;
	bool m_done;

	// Move, scale and rotate: start and end (rotate: the whole turn in degrees and what is applied).
	Vector3 m_startVector, m_endVector, m_applied;
	bool m_local;
	Space m_space = Space.Self;

	// Fade: each material with its start and end alpha.
	readonly List<Material> m_materials = new List<Material>();
	readonly List<float> m_startAlpha = new List<float>();
	readonly List<float> m_endAlpha = new List<float>();

	// Audio.
	AudioSource m_audio;
	float m_startVolume, m_endVolume, m_startPitch, m_endPitch;

	// Value.
	object m_startValue, m_endValue;

	// ---- public API ----

	public static Hashtable Hash(params object[] args)
	{
		var table = new Hashtable(args.Length / 2);
		if (args.Length % 2 != 0)
		{
			Debug.LogError("Tween Error: Hash requires an even number of arguments!");
			return null;
		}
		for (int i = 0; i < args.Length - 1; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, false); }
	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, false); }
	public static void RotateBy(GameObject target, Hashtable args) { Launch(target, args, Kind.Rotate, false); }
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Fade, false); }
	public static void FadeTo(GameObject target, float alpha, float time) { FadeTo(target, Hash("alpha", alpha, "time", time)); }
	public static void FadeFrom(GameObject target, float alpha, float time) { Launch(target, Hash("alpha", alpha, "time", time), Kind.Fade, true); }
	public static void AudioTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Audio, false); }
	public static void AudioTo(GameObject target, float volume, float pitch, float time) { AudioTo(target, Hash("volume", volume, "pitch", pitch, "time", time)); }
	public static void ValueTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Value, false); }

	// Stops every running tween.
	public static void Stop()
	{
		foreach (iTween tween in s_tweens.ToArray()) tween.Dispose();
	}

	// Stops the tweens on this object that were given this "name".
	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in s_tweens.ToArray())
		{
			if (tween.gameObject == target && tween.m_name == name)
				tween.Dispose();
		}
	}

	// Draws the path in the editor's scene view, which the stand-in has not.
	public static void DrawPath(Transform[] path)
	{
	}

	// The point at this fraction (0..1) of a Catmull-Rom curve through the path's points.
	public static Vector3 PointOnPath(Transform[] path, float percent)
	{
		if (path == null || path.Length == 0) return Vector3.zero;
		if (path.Length == 1) return path[0].position;
		int n = path.Length;
		var points = new Vector3[n + 2];
		for (int i = 0; i < n; i++) points[i + 1] = path[i].position;
		// The ends are mirrored so that the curve passes through the first and last points.
		points[0] = points[1] + (points[1] - points[2]);
		points[n + 1] = points[n] + (points[n] - points[n - 1]);

		int sections = points.Length - 3;
		percent = Mathf.Clamp01(percent);
		int current = Mathf.Min(Mathf.FloorToInt(percent * sections), sections - 1);
		float u = percent * sections - current;
		Vector3 a = points[current], b = points[current + 1], c = points[current + 2], d = points[current + 3];
		return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
	}

	public static void PutOnPath(GameObject target, Transform[] path, float percent)
	{
		target.transform.position = PointOnPath(path, percent);
	}

	// ---- setting up ----

	static void Launch(GameObject target, Hashtable args, Kind kind, bool from)
	{
		if (target == null || args == null) return;
		var clean = new Hashtable();
		foreach (DictionaryEntry entry in args) clean[entry.Key.ToString().ToLowerInvariant()] = entry.Value;

		var tween = target.AddComponent<iTween>();
		tween.m_args = clean;
		tween.m_kind = kind;
		tween.m_from = from;
		tween.m_name = clean["name"] as string;
		if (clean.Contains("time")) tween.m_time = ToFloat(clean["time"]);
		if (clean.Contains("delay")) tween.m_delay = ToFloat(clean["delay"]);
		if (clean.Contains("easetype")) tween.m_ease = ToEase(clean["easetype"]);
		s_tweens.Add(tween);

		// A tween "from" a value shows that value at once and tweens back to what was there.
		if (from && kind == Kind.Fade)
		{
			tween.CollectMaterials();
			float alpha = tween.TargetAlpha();
			for (int i = 0; i < tween.m_materials.Count; i++)
			{
				tween.m_endAlpha.Add(tween.m_startAlpha[i]);
				tween.m_startAlpha[i] = alpha;
				SetAlpha(tween.m_materials[i], alpha);
			}
		}
	}

	static float ToFloat(object value)
	{
		return Convert.ToSingle(value, System.Globalization.CultureInfo.InvariantCulture);
	}

	static EaseType ToEase(object value)
	{
		if (value is EaseType) return (EaseType)value;
		EaseType ease;
		return Enum.TryParse(value.ToString(), true, out ease) ? ease : EaseType.easeOutExpo;
	}

	float TargetAlpha()
	{
		if (m_args.Contains("alpha")) return ToFloat(m_args["alpha"]);
		if (m_args.Contains("amount")) return ToFloat(m_args["amount"]);
		return 0f;
	}

	void CollectMaterials()
	{
		bool children = !m_args.Contains("includechildren") || (bool)m_args["includechildren"];
		Renderer[] renderers = children ? GetComponentsInChildren<Renderer>() : GetComponents<Renderer>();
		foreach (Renderer r in renderers)
		{
			Material material = r.material;
			if (material == null) continue;
			m_materials.Add(material);
			m_startAlpha.Add(material.color.a);
		}
	}

	// Takes the start values when the delay is over and ends tweens of the same kind on this object.
	void Begin()
	{
		m_started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.m_started && !other.m_done && other.m_kind == m_kind) other.Dispose();

		Transform t = transform;
		float distance = 0f;
		switch (m_kind)
		{
			case Kind.Move:
				m_local = m_args.Contains("islocal") && (bool)m_args["islocal"];
				m_startVector = m_local ? t.localPosition : t.position;
				m_endVector = EndVector("position", m_startVector, false);
				distance = Vector3.Distance(m_startVector, m_endVector);
				break;
			case Kind.Scale:
				m_startVector = t.localScale;
				m_endVector = EndVector("scale", m_startVector, true);
				distance = Vector3.Distance(m_startVector, m_endVector);
				break;
			case Kind.Rotate:
				if (m_args.Contains("space")) m_space = (Space)m_args["space"];
				m_endVector = EndVector("amount", Vector3.zero, false) * 360f;
				m_applied = Vector3.zero;
				distance = m_endVector.magnitude;
				break;
			case Kind.Fade:
				if (!m_from)
				{
					CollectMaterials();
					float alpha = TargetAlpha();
					foreach (Material material in m_materials) m_endAlpha.Add(alpha);
				}
				for (int i = 0; i < m_materials.Count; i++) distance = Mathf.Max(distance, Mathf.Abs(m_endAlpha[i] - m_startAlpha[i]));
				break;
			case Kind.Audio:
				m_audio = m_args["audiosource"] as AudioSource;
				if (m_audio == null) m_audio = GetComponent<AudioSource>();
				if (m_audio == null)
				{
					Debug.LogError("Tween Error: AudioTo requires an AudioSource.");
					Dispose();
					return;
				}
				m_startVolume = m_audio.volume;
				m_startPitch = m_audio.pitch;
				m_endVolume = m_args.Contains("volume") ? ToFloat(m_args["volume"]) : m_startVolume;
				m_endPitch = m_args.Contains("pitch") ? ToFloat(m_args["pitch"]) : m_startPitch;
				distance = Mathf.Max(Mathf.Abs(m_endVolume - m_startVolume), Mathf.Abs(m_endPitch - m_startPitch));
				break;
			case Kind.Value:
				m_startValue = m_args["from"];
				m_endValue = m_args["to"];
				if (m_startValue == null || m_endValue == null)
				{
					Debug.LogError("Tween Error: ValueTo requires a 'from' and 'to' value.");
					Dispose();
					return;
				}
				distance = ValueDistance(m_startValue, m_endValue);
				break;
		}
		if (m_args.Contains("speed"))
		{
			float speed = ToFloat(m_args["speed"]);
			m_time = speed > 0f ? distance / speed : 0f;
		}
		Callback("onstart", null);
	}

	// The end from a Vector3 or Transform under the key, or from "x", "y" and "z" over the start.
	Vector3 EndVector(string key, Vector3 start, bool scale)
	{
		Vector3 end = start;
		object value = m_args[key];
		if (value is Vector3) end = (Vector3)value;
		else if (value is Transform) end = scale ? ((Transform)value).localScale : m_local ? ((Transform)value).localPosition : ((Transform)value).position;
		if (m_args.Contains("x")) end.x = ToFloat(m_args["x"]);
		if (m_args.Contains("y")) end.y = ToFloat(m_args["y"]);
		if (m_args.Contains("z")) end.z = ToFloat(m_args["z"]);
		return end;
	}

	// ---- running ----

	void Update()
	{
		if (m_done) return;
		if (!m_started)
		{
			if (m_delay > 0f)
			{
				m_delay -= Time.deltaTime;
				if (m_delay > 0f) return;
			}
			Begin();
			if (m_done) return;
		}
		// Time always advances by Time.deltaTime here, because "ignoretimescale" is never read,
		// unlike iTween, where that argument makes a tween run on real time.
		m_elapsed += Time.deltaTime;
		float percent = m_time > 0f ? Mathf.Clamp01(m_elapsed / m_time) : 1f;
		Apply(percent >= 1f ? 1f : Ease(m_ease, percent));
		// A "looptype" argument is never read, so each tween ends here after one pass, unlike
		// iTween, where loop and pingPong start it again.
		if (percent >= 1f) Complete();
	}

	void Apply(float t)
	{
		Transform tr = transform;
		switch (m_kind)
		{
			case Kind.Move:
				Vector3 position = Vector3.LerpUnclamped(m_startVector, m_endVector, t);
				if (m_local) tr.localPosition = position;
				else tr.position = position;
				break;
			case Kind.Scale:
				tr.localScale = Vector3.LerpUnclamped(m_startVector, m_endVector, t);
				break;
			case Kind.Rotate:
				Vector3 now = m_endVector * t;
				tr.Rotate(now - m_applied, m_space);
				m_applied = now;
				break;
			case Kind.Fade:
				for (int i = 0; i < m_materials.Count; i++)
					if (m_materials[i] != null) SetAlpha(m_materials[i], Mathf.LerpUnclamped(m_startAlpha[i], m_endAlpha[i], t));
				break;
			case Kind.Audio:
				if (m_audio == null) break;
				m_audio.volume = Mathf.LerpUnclamped(m_startVolume, m_endVolume, t);
				m_audio.pitch = Mathf.LerpUnclamped(m_startPitch, m_endPitch, t);
				break;
			case Kind.Value:
				Callback("onupdate", ValueAt(m_startValue, m_endValue, t));
				return;
		}
		if (m_args.Contains("onupdate")) Callback("onupdate", m_args["onupdateparams"]);
	}

	void Complete()
	{
		m_done = true;
		s_tweens.Remove(this);
		Destroy(this);
		Callback("oncomplete", m_args["oncompleteparams"]);
	}

	void Dispose()
	{
		m_done = true;
		s_tweens.Remove(this);
		Destroy(this);
	}

	void OnDestroy()
	{
		m_done = true;
		s_tweens.Remove(this);
	}

	// Sends the callback named under the key to "<key>target" (or this object), with the value
	// when there is one.
	void Callback(string key, object value)
	{
		var method = m_args[key] as string;
		if (string.IsNullOrEmpty(method)) return;
		GameObject target = m_args[key + "target"] as GameObject;
		if (target == null) target = gameObject;
		if (value != null) target.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
		else target.SendMessage(method, SendMessageOptions.DontRequireReceiver);
	}

	static void SetAlpha(Material material, float alpha)
	{
		Color color = material.color;
		color.a = alpha;
		material.color = color;
	}

	// ---- values ----

	static object ValueAt(object from, object to, float t)
	{
		if (from is Vector3) return Vector3.LerpUnclamped((Vector3)from, (Vector3)to, t);
		if (from is Vector2)
		{
			Vector2 a = (Vector2)from, b = (Vector2)to;
			return new Vector2(Mathf.LerpUnclamped(a.x, b.x, t), Mathf.LerpUnclamped(a.y, b.y, t));
		}
		if (from is Color)
		{
			Color a = (Color)from, b = (Color)to;
			return new Color(Mathf.LerpUnclamped(a.r, b.r, t), Mathf.LerpUnclamped(a.g, b.g, t), Mathf.LerpUnclamped(a.b, b.b, t), Mathf.LerpUnclamped(a.a, b.a, t));
		}
		if (from is Rect)
		{
			Rect a = (Rect)from, b = (Rect)to;
			return new Rect(Mathf.LerpUnclamped(a.x, b.x, t), Mathf.LerpUnclamped(a.y, b.y, t), Mathf.LerpUnclamped(a.width, b.width, t), Mathf.LerpUnclamped(a.height, b.height, t));
		}
		return Mathf.LerpUnclamped(ToFloat(from), ToFloat(to), t);
	}

	static float ValueDistance(object from, object to)
	{
		if (from is Vector3) return Vector3.Distance((Vector3)from, (Vector3)to);
		if (from is Vector2 || from is Color || from is Rect) return 1f;
		return Mathf.Abs(ToFloat(to) - ToFloat(from));
	}

	// ---- easing: maps the fraction of time 0..1 to the fraction of the change ----

	static float Ease(EaseType ease, float t)
	{
		const float PI = Mathf.PI;
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return -t * (t - 2f);
			case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
			case EaseType.easeInCubic: return t * t * t;
			case EaseType.easeOutCubic: { float u = t - 1f; return u * u * u + 1f; }
			case EaseType.easeInOutCubic: return t < 0.5f ? 4f * t * t * t : 1f + 4f * (t - 1f) * (t - 1f) * (t - 1f);
			case EaseType.easeInQuart: return t * t * t * t;
			case EaseType.easeOutQuart: { float u = t - 1f; return 1f - u * u * u * u; }
			case EaseType.easeInOutQuart: { if (t < 0.5f) return 8f * t * t * t * t; float u = t - 1f; return 1f - 8f * u * u * u * u; }
			case EaseType.easeInQuint: return t * t * t * t * t;
			case EaseType.easeOutQuint: { float u = t - 1f; return 1f + u * u * u * u * u; }
			case EaseType.easeInOutQuint: { if (t < 0.5f) return 16f * t * t * t * t * t; float u = t - 1f; return 1f + 16f * u * u * u * u * u; }
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * PI / 2f);
			case EaseType.easeInOutSine: return -0.5f * (Mathf.Cos(PI * t) - 1f);
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f) return 0f;
				if (t >= 1f) return 1f;
				return t < 0.5f ? 0.5f * Mathf.Pow(2f, 20f * t - 10f) : 1f - 0.5f * Mathf.Pow(2f, -20f * t + 10f);
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: { float u = t - 1f; return Mathf.Sqrt(1f - u * u); }
			case EaseType.easeInOutCirc:
				if (t < 0.5f) return 0.5f * (1f - Mathf.Sqrt(1f - 4f * t * t));
				{ float u = 2f * t - 2f; return 0.5f * (Mathf.Sqrt(1f - u * u) + 1f); }
			case EaseType.linear: return t;
			case EaseType.spring:
				return (Mathf.Sin(t * PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
			case EaseType.easeInBounce: return 1f - Bounce(1f - t);
			case EaseType.easeOutBounce: return Bounce(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? 0.5f * (1f - Bounce(1f - 2f * t)) : 0.5f * Bounce(2f * t - 1f) + 0.5f;
			case EaseType.easeInBack: { const float s = 1.70158f; return t * t * ((s + 1f) * t - s); }
			case EaseType.easeOutBack: { const float s = 1.70158f; float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
			case EaseType.easeInOutBack:
				{
					const float s = 1.70158f * 1.525f;
					if (t < 0.5f) { float u = 2f * t; return 0.5f * u * u * ((s + 1f) * u - s); }
					float v = 2f * t - 2f;
					return 0.5f * (v * v * ((s + 1f) * v + s) + 2f);
				}
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t;
				return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1.075f) * 2f * PI / 0.3f);
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * PI / 0.3f) + 1f;
			case EaseType.easeInOutElastic:
				{
					if (t <= 0f || t >= 1f) return t;
					float u = 2f * t - 1f;
					const float p = 0.45f, s = p / 4f;
					if (u < 0f) return -0.5f * Mathf.Pow(2f, 10f * u) * Mathf.Sin((u - s) * 2f * PI / p);
					return 0.5f * Mathf.Pow(2f, -10f * u) * Mathf.Sin((u - s) * 2f * PI / p) + 1f;
				}
		}
		return t;
	}

	static float Bounce(float t)
	{
		if (t < 1f / 2.75f) return 7.5625f * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return 7.5625f * t * t + 0.984375f;
	}
}
