// Stand-in for the iTween plugin: iTween (Hash, tweens as components, Stop, StopByName, camera fade, Penner easing).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeInQuad, easeOutQuad, easeInOutQuad,
        easeInCubic, easeOutCubic, easeInOutCubic,
        easeInQuart, easeOutQuart, easeInOutQuart,
        easeInQuint, easeOutQuint, easeInOutQuint,
        easeInSine, easeOutSine, easeInOutSine,
        easeInExpo, easeOutExpo, easeInOutExpo,
        easeInCirc, easeOutCirc, easeInOutCirc,
        linear, spring,
        easeInBounce, easeOutBounce, easeInOutBounce,
        easeInBack, easeOutBack, easeInOutBack,
        easeInElastic, easeOutElastic, easeInOutElastic,
        punch
    }

    public enum LoopType
    {
        none,
        loop,
        pingPong
    }

    // The full-screen fade object made by CameraFadeAdd; it holds the texture and the colour whose alpha is tweened.
    public class CameraFadeTexture : MonoBehaviour
    {
        public Texture2D texture;
        public Color color;
    }

    public static GameObject cameraFade;

    static readonly List<iTween> tweens = new List<iTween>();

    Hashtable args;
    string type;
    string method;
    string tweenName;
    EaseType easeType;
    LoopType loopType;
    float time;
    float delay;
    float delayLeft;
    float runningTime;
    float percentage;
    bool isLocal;
    bool useRealTime;
    bool isRunning;
    bool targetsReady;
    bool reverse;
    bool disposed;
    int launchFrame;
    Vector3 from;
    Vector3 to;
    Vector3 last;
    float[] fromValues;
    float[] toValues;
    object valueKind;
    bool hasColor;

    // ---------------------------------------------------------------- launchers

    public static Hashtable Hash(params object[] args)
    {
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        Hashtable table = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "to", EaseType.easeOutExpo);
    }

    public static void MoveBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "move", "by", EaseType.easeOutExpo);
    }

    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        ScaleTo(target, Hash("scale", scale, "time", time));
    }

    public static void ScaleTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "scale", "to", EaseType.easeOutExpo);
    }

    public static void RotateTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "to", EaseType.easeOutExpo);
    }

    public static void RotateBy(GameObject target, Hashtable args)
    {
        Launch(target, args, "rotate", "by", EaseType.easeOutExpo);
    }

    public static void ColorTo(GameObject target, Color color, float time)
    {
        ColorTo(target, Hash("color", color, "time", time));
    }

    public static void ColorTo(GameObject target, Hashtable args)
    {
        args = Clean(args);
        if (!args.Contains("includechildren") || (bool)args["includechildren"])
        {
            for (int i = 0; i < target.transform.childCount; i++)
            {
                Hashtable childArgs = Clean(args);
                childArgs["ischild"] = true;
                ColorTo(target.transform.GetChild(i).gameObject, childArgs);
            }
        }
        Launch(target, args, "color", "to", EaseType.linear);
    }

    public static void FadeTo(GameObject target, Hashtable args)
    {
        ColorTo(target, AlphaArgs(args));
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        Launch(target, args, "value", "to", EaseType.easeOutExpo);
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
        Launch(target, args, "punch", "scale", EaseType.punch);
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
        Launch(target, args, "punch", "position", EaseType.punch);
    }

    public static GameObject CameraFadeAdd(Texture2D texture)
    {
        if (cameraFade)
        {
            return null;
        }
        // The fade object only holds a texture and a colour and draws nothing, where iTween's
        // camera fade lays its texture over the whole screen in that colour.
        cameraFade = new GameObject("iTween Camera Fade");
        cameraFade.transform.position = new Vector3(0.5f, 0.5f, 999999f);
        CameraFadeTexture fade = cameraFade.AddComponent<CameraFadeTexture>();
        fade.texture = texture;
        fade.color = new Color(0.5f, 0.5f, 0.5f, 0f);
        return cameraFade;
    }

    public static void CameraFadeTo(Hashtable args)
    {
        if (!cameraFade)
        {
            Debug.LogError("iTween Error: You must first add a camera fade object with CameraFadeAdd() before atttempting to use camera fading.");
            return;
        }
        FadeTo(cameraFade, args);
    }

    public static void CameraFadeFrom(Hashtable args)
    {
        if (!cameraFade)
        {
            Debug.LogError("iTween Error: You must first add a camera fade object with CameraFadeAdd() before atttempting to use camera fading.");
            return;
        }
        // The colour is set to the "from" value at once and tweened back to what it was.
        Hashtable fadeArgs = AlphaArgs(args);
        Color original;
        GetColor(cameraFade, out original);
        SetColor(cameraFade, TargetColor(original, fadeArgs));
        fadeArgs.Remove("r");
        fadeArgs.Remove("g");
        fadeArgs.Remove("b");
        fadeArgs.Remove("a");
        fadeArgs["color"] = original;
        ColorTo(cameraFade, fadeArgs);
    }

    // ---------------------------------------------------------------- stopping

    public static void Stop()
    {
        foreach (iTween tween in tweens.ToArray())
        {
            if (tween != null)
            {
                tween.Dispose();
            }
        }
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.Dispose();
        }
    }

    public static void StopByName(string name)
    {
        foreach (iTween tween in tweens.ToArray())
        {
            if (tween != null && tween.tweenName == name)
            {
                tween.Dispose();
            }
        }
    }

    public static void StopByName(GameObject target, string name)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (tween.tweenName == name)
            {
                tween.Dispose();
            }
        }
    }

    // ---------------------------------------------------------------- the tween component

    static void Launch(GameObject target, Hashtable args, string type, string method, EaseType defaultEase)
    {
        args = Clean(args);
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.type = type;
        tween.method = method;
        tween.tweenName = args["name"] as string;
        tween.time = args.Contains("time") ? ToFloat(args["time"]) : 1f;
        tween.delay = args.Contains("delay") ? ToFloat(args["delay"]) : 0f;
        tween.delayLeft = tween.delay;
        tween.easeType = type == "punch" ? EaseType.punch : args.Contains("easetype") ? ToEnum<EaseType>(args["easetype"]) : defaultEase;
        tween.loopType = args.Contains("looptype") ? ToEnum<LoopType>(args["looptype"]) : LoopType.none;
        tween.isLocal = args.Contains("islocal") && (bool)args["islocal"];
        tween.useRealTime = args.Contains("ignoretimescale") && (bool)args["ignoretimescale"];
        tween.launchFrame = Time.frameCount;
        tweens.Add(tween);
    }

    void Update()
    {
        // A tween starts on the frame after its launch, as a component added during Update does.
        if (disposed || Time.frameCount == launchFrame)
        {
            return;
        }
        float deltaTime = useRealTime ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!isRunning)
        {
            delayLeft -= deltaTime;
            if (delayLeft > 0f)
            {
                return;
            }
            // Only the time past the delay counts towards the tween.
            deltaTime = -delayLeft;
            TweenStart();
            if (disposed)
            {
                return;
            }
        }
        runningTime += deltaTime;
        float t = time > 0f ? Mathf.Clamp01(runningTime / time) : 1f;
        percentage = reverse ? 1f - t : t;
        Apply();
        CallBack("onupdate");
        if (t >= 1f && !disposed)
        {
            TweenComplete();
        }
    }

    void OnDestroy()
    {
        disposed = true;
        tweens.Remove(this);
    }

    void TweenStart()
    {
        CallBack("onstart");
        if (!targetsReady)
        {
            ConflictCheck();
            GenerateTargets();
            targetsReady = true;
        }
        isRunning = true;
    }

    void TweenComplete()
    {
        if (loopType == LoopType.none)
        {
            Dispose();
        }
        else
        {
            if (loopType == LoopType.loop)
            {
                percentage = 0f;
                Apply();
            }
            else
            {
                reverse = !reverse;
            }
            runningTime = 0f;
            delayLeft = delay;
            isRunning = false;
        }
        CallBack("oncomplete");
    }

    void Dispose()
    {
        if (disposed)
        {
            return;
        }
        disposed = true;
        isRunning = false;
        tweens.Remove(this);
        Destroy(this);
    }

    // A newer tween of the same kind replaces the one already running on the object.
    void ConflictCheck()
    {
        if (type == "value")
        {
            return;
        }
        // When every argument matches the running tween, iTween keeps that one and drops the new
        // one instead; this stub always drops the running one.
        foreach (iTween other in GetComponents<iTween>())
        {
            if (other != this && other.isRunning && !other.disposed && other.type == type && other.method == method)
            {
                other.Dispose();
            }
        }
    }

    void CallBack(string callbackType)
    {
        if (!args.Contains(callbackType) || args.Contains("ischild"))
        {
            return;
        }
        string methodName = args[callbackType] as string;
        if (methodName == null)
        {
            Debug.LogError("iTween Error: Callback method references must be passed as a String!");
            Dispose();
            return;
        }
        GameObject target = args.Contains(callbackType + "target") ? (GameObject)args[callbackType + "target"] : gameObject;
        object parameter = args[callbackType + "params"];
        if (parameter != null)
        {
            target.SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
        }
        else
        {
            target.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
        }
    }

    void GenerateTargets()
    {
        Transform t = transform;
        switch (type + method)
        {
            // The path, orienttopath and looktarget arguments are ignored here, where iTween's
            // MoveTo follows a path and turns the object.
            case "moveto":
                from = isLocal ? t.localPosition : t.position;
                to = from;
                if (args.Contains("position"))
                {
                    Transform place = args["position"] as Transform;
                    to = place != null ? place.position : ToVector3(args["position"]);
                }
                to = Axes(to);
                SetTimeFromSpeed(Vector3.Distance(from, to));
                break;
            case "moveby":
            case "punchposition":
                from = last = Vector3.zero;
                to = Amount();
                SetTimeFromSpeed(to.magnitude);
                break;
            case "scaleto":
                from = t.localScale;
                to = from;
                if (args.Contains("scale"))
                {
                    Transform size = args["scale"] as Transform;
                    to = size != null ? size.localScale : ToVector3(args["scale"]);
                }
                to = Axes(to);
                SetTimeFromSpeed(Vector3.Distance(from, to));
                break;
            case "rotateto":
                from = isLocal ? t.localEulerAngles : t.eulerAngles;
                to = from;
                if (args.Contains("rotation"))
                {
                    Transform turn = args["rotation"] as Transform;
                    to = turn != null ? turn.eulerAngles : ToVector3(args["rotation"]);
                }
                to = Axes(to);
                to = new Vector3(Clerp(from.x, to.x, 1f), Clerp(from.y, to.y, 1f), Clerp(from.z, to.z, 1f));
                SetTimeFromSpeed(Vector3.Distance(from, to));
                break;
            case "rotateby":
                from = last = Vector3.zero;
                to = Amount() * 360f;
                SetTimeFromSpeed(to.magnitude);
                break;
            case "punchscale":
                from = t.localScale;
                to = Amount();
                break;
            case "colorto":
                Color current;
                hasColor = GetColor(gameObject, out current);
                fromValues = Components(current);
                toValues = Components(TargetColor(current, args));
                break;
            case "valueto":
                valueKind = args["from"];
                fromValues = Components(args["from"]);
                toValues = Components(args["to"]);
                float distance = 0f;
                for (int i = 0; i < fromValues.Length; i++)
                {
                    distance += (toValues[i] - fromValues[i]) * (toValues[i] - fromValues[i]);
                }
                SetTimeFromSpeed(Mathf.Sqrt(distance));
                break;
        }
    }

    void Apply()
    {
        Transform t = transform;
        Vector3 value;
        switch (type + method)
        {
            case "moveto":
                value = Ease(from, to);
                if (isLocal)
                {
                    t.localPosition = value;
                }
                else
                {
                    t.position = value;
                }
                break;
            case "moveby":
                value = Ease(from, to);
                // The space argument is ignored, so moves by an amount always use the object's own
                // axes; iTween uses world axes when given Space.World.
                t.Translate(value - last, Space.Self);
                last = value;
                break;
            case "scaleto":
                t.localScale = Ease(from, to);
                break;
            case "rotateto":
                value = Ease(from, to);
                if (isLocal)
                {
                    t.localRotation = Quaternion.Euler(value);
                }
                else
                {
                    t.rotation = Quaternion.Euler(value);
                }
                break;
            case "rotateby":
                value = Ease(from, to);
                // Turns by an amount also ignore the space argument and always use the object's
                // own axes.
                t.Rotate(value - last, Space.Self);
                last = value;
                break;
            case "punchscale":
                t.localScale = from + Punch(to);
                break;
            case "punchposition":
                value = Punch(to);
                // Punches also ignore the space argument and always use the object's own axes.
                t.Translate(value - last, Space.Self);
                last = value;
                break;
            case "colorto":
                if (hasColor)
                {
                    float[] color = Ease(fromValues, toValues);
                    SetColor(gameObject, new Color(color[0], color[1], color[2], color[3]));
                }
                break;
            case "valueto":
                args["onupdateparams"] = Compose(Ease(fromValues, toValues), valueKind);
                break;
        }
    }

    void SetTimeFromSpeed(float distance)
    {
        if (args.Contains("speed"))
        {
            time = Mathf.Abs(distance) / ToFloat(args["speed"]);
        }
    }

    Vector3 Axes(Vector3 v)
    {
        if (args.Contains("x"))
        {
            v.x = ToFloat(args["x"]);
        }
        if (args.Contains("y"))
        {
            v.y = ToFloat(args["y"]);
        }
        if (args.Contains("z"))
        {
            v.z = ToFloat(args["z"]);
        }
        return v;
    }

    Vector3 Amount()
    {
        return args.Contains("amount") ? ToVector3(args["amount"]) : Axes(Vector3.zero);
    }

    Vector3 Ease(Vector3 start, Vector3 end)
    {
        return new Vector3(Ease(start.x, end.x), Ease(start.y, end.y), Ease(start.z, end.z));
    }

    float[] Ease(float[] start, float[] end)
    {
        float[] result = new float[start.Length];
        for (int i = 0; i < start.Length; i++)
        {
            result[i] = Ease(start[i], end[i]);
        }
        return result;
    }

    // At the end the exact target is set, so no easing leaves a remainder.
    float Ease(float start, float end)
    {
        return percentage >= 1f ? end : Ease(easeType, start, end, percentage);
    }

    Vector3 Punch(Vector3 amount)
    {
        return new Vector3(Punch(amount.x, percentage), Punch(amount.y, percentage), Punch(amount.z, percentage));
    }

    static float Punch(float amount, float value)
    {
        if (amount == 0f)
        {
            return 0f;
        }
        return amount > 0f ? PunchCurve(amount, value) : -PunchCurve(-amount, value);
    }

    // ---------------------------------------------------------------- argument helpers

    // Copies the arguments with case-insensitive keys and whole or double numbers made floats.
    static Hashtable Clean(Hashtable args)
    {
        Hashtable clean = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in args)
        {
            object value = entry.Value;
            if (value is int || value is double || value is long)
            {
                value = Convert.ToSingle(value);
            }
            clean[entry.Key] = value;
        }
        return clean;
    }

    static Hashtable AlphaArgs(Hashtable args)
    {
        args = Clean(args);
        if (args.Contains("amount"))
        {
            args["a"] = args["amount"];
            args.Remove("amount");
        }
        else if (args.Contains("alpha"))
        {
            args["a"] = args["alpha"];
            args.Remove("alpha");
        }
        return args;
    }

    static float ToFloat(object value)
    {
        return Convert.ToSingle(value);
    }

    static Vector3 ToVector3(object value)
    {
        return value is Vector2 ? (Vector3)(Vector2)value : (Vector3)value;
    }

    static T ToEnum<T>(object value) where T : struct
    {
        return value is T ? (T)value : (T)Enum.Parse(typeof(T), value.ToString(), true);
    }

    static float[] Components(object value)
    {
        if (value is Vector2)
        {
            Vector2 v = (Vector2)value;
            return new float[] { v.x, v.y };
        }
        if (value is Vector3)
        {
            Vector3 v = (Vector3)value;
            return new float[] { v.x, v.y, v.z };
        }
        if (value is Color)
        {
            Color c = (Color)value;
            return new float[] { c.r, c.g, c.b, c.a };
        }
        if (value is Rect)
        {
            Rect r = (Rect)value;
            return new float[] { r.x, r.y, r.width, r.height };
        }
        return new float[] { ToFloat(value) };
    }

    static object Compose(float[] c, object kind)
    {
        if (kind is Vector2)
        {
            return new Vector2(c[0], c[1]);
        }
        if (kind is Vector3)
        {
            return new Vector3(c[0], c[1], c[2]);
        }
        if (kind is Color)
        {
            return new Color(c[0], c[1], c[2], c[3]);
        }
        if (kind is Rect)
        {
            return new Rect(c[0], c[1], c[2], c[3]);
        }
        return c[0];
    }

    static Color TargetColor(Color current, Hashtable args)
    {
        Color target = args.Contains("color") ? (Color)args["color"] : current;
        if (args.Contains("r"))
        {
            target.r = ToFloat(args["r"]);
        }
        if (args.Contains("g"))
        {
            target.g = ToFloat(args["g"]);
        }
        if (args.Contains("b"))
        {
            target.b = ToFloat(args["b"]);
        }
        if (args.Contains("a"))
        {
            target.a = ToFloat(args["a"]);
        }
        return target;
    }

    // The colour iTween drives: a sprite's colour, the camera fade's colour, or the renderer's material colour.
    static bool GetColor(GameObject target, out Color color)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            color = sprite.color;
            return true;
        }
        CameraFadeTexture fade = target.GetComponent<CameraFadeTexture>();
        if (fade != null)
        {
            color = fade.color;
            return true;
        }
        // Only the renderer's first material is read, the namedcolorvalue argument is ignored and
        // lights are left alone, where iTween's ColorTo drives every material, the named colour
        // property and a light's colour.
        Renderer renderer = target.GetComponent<Renderer>();
        if (renderer != null && renderer.material != null)
        {
            color = renderer.material.color;
            return true;
        }
        color = Color.white;
        return false;
    }

    static void SetColor(GameObject target, Color color)
    {
        SpriteRenderer sprite = target.GetComponent<SpriteRenderer>();
        if (sprite != null)
        {
            sprite.color = color;
            return;
        }
        CameraFadeTexture fade = target.GetComponent<CameraFadeTexture>();
        if (fade != null)
        {
            fade.color = color;
            return;
        }
        Renderer renderer = target.GetComponent<Renderer>();
        if (renderer != null && renderer.material != null)
        {
            renderer.material.color = color;
        }
    }

    // ---------------------------------------------------------------- easing (Robert Penner's equations)

    static float Ease(EaseType ease, float start, float end, float value)
    {
        switch (ease)
        {
            case EaseType.easeInQuad: return EaseInQuad(start, end, value);
            case EaseType.easeOutQuad: return EaseOutQuad(start, end, value);
            case EaseType.easeInOutQuad: return EaseInOutQuad(start, end, value);
            case EaseType.easeInCubic: return EaseInCubic(start, end, value);
            case EaseType.easeOutCubic: return EaseOutCubic(start, end, value);
            case EaseType.easeInOutCubic: return EaseInOutCubic(start, end, value);
            case EaseType.easeInQuart: return EaseInQuart(start, end, value);
            case EaseType.easeOutQuart: return EaseOutQuart(start, end, value);
            case EaseType.easeInOutQuart: return EaseInOutQuart(start, end, value);
            case EaseType.easeInQuint: return EaseInQuint(start, end, value);
            case EaseType.easeOutQuint: return EaseOutQuint(start, end, value);
            case EaseType.easeInOutQuint: return EaseInOutQuint(start, end, value);
            case EaseType.easeInSine: return EaseInSine(start, end, value);
            case EaseType.easeOutSine: return EaseOutSine(start, end, value);
            case EaseType.easeInOutSine: return EaseInOutSine(start, end, value);
            case EaseType.easeInExpo: return EaseInExpo(start, end, value);
            case EaseType.easeOutExpo: return EaseOutExpo(start, end, value);
            case EaseType.easeInOutExpo: return EaseInOutExpo(start, end, value);
            case EaseType.easeInCirc: return EaseInCirc(start, end, value);
            case EaseType.easeOutCirc: return EaseOutCirc(start, end, value);
            case EaseType.easeInOutCirc: return EaseInOutCirc(start, end, value);
            case EaseType.spring: return Spring(start, end, value);
            case EaseType.easeInBounce: return EaseInBounce(start, end, value);
            case EaseType.easeOutBounce: return EaseOutBounce(start, end, value);
            case EaseType.easeInOutBounce: return EaseInOutBounce(start, end, value);
            case EaseType.easeInBack: return EaseInBack(start, end, value);
            case EaseType.easeOutBack: return EaseOutBack(start, end, value);
            case EaseType.easeInOutBack: return EaseInOutBack(start, end, value);
            case EaseType.easeInElastic: return EaseInElastic(start, end, value);
            case EaseType.easeOutElastic: return EaseOutElastic(start, end, value);
            case EaseType.easeInOutElastic: return EaseInOutElastic(start, end, value);
            default: return Mathf.Lerp(start, end, value);
        }
    }

    // The shortest way round from start to end in degrees.
    static float Clerp(float start, float end, float value)
    {
        float half = 180f;
        if (end - start < -half)
        {
            return start + (360f - start + end) * value;
        }
        if (end - start > half)
        {
            return start - (360f - end + start) * value;
        }
        return start + (end - start) * value;
    }

    static float Spring(float start, float end, float value)
    {
        value = Mathf.Clamp01(value);
        value = (Mathf.Sin(value * Mathf.PI * (0.2f + 2.5f * value * value * value)) * Mathf.Pow(1f - value, 2.2f) + value) * (1f + 1.2f * (1f - value));
        return start + (end - start) * value;
    }

    static float EaseInQuad(float start, float end, float value)
    {
        end -= start;
        return end * value * value + start;
    }

    static float EaseOutQuad(float start, float end, float value)
    {
        end -= start;
        return -end * value * (value - 2f) + start;
    }

    static float EaseInOutQuad(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value + start;
        }
        value--;
        return -end * 0.5f * (value * (value - 2f) - 1f) + start;
    }

    static float EaseInCubic(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value + start;
    }

    static float EaseOutCubic(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value + 1f) + start;
    }

    static float EaseInOutCubic(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value * value + start;
        }
        value -= 2f;
        return end * 0.5f * (value * value * value + 2f) + start;
    }

    static float EaseInQuart(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value * value + start;
    }

    static float EaseOutQuart(float start, float end, float value)
    {
        value--;
        end -= start;
        return -end * (value * value * value * value - 1f) + start;
    }

    static float EaseInOutQuart(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value * value * value + start;
        }
        value -= 2f;
        return -end * 0.5f * (value * value * value * value - 2f) + start;
    }

    static float EaseInQuint(float start, float end, float value)
    {
        end -= start;
        return end * value * value * value * value * value + start;
    }

    static float EaseOutQuint(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * (value * value * value * value * value + 1f) + start;
    }

    static float EaseInOutQuint(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * value * value * value * value * value + start;
        }
        value -= 2f;
        return end * 0.5f * (value * value * value * value * value + 2f) + start;
    }

    static float EaseInSine(float start, float end, float value)
    {
        end -= start;
        return -end * Mathf.Cos(value * (Mathf.PI * 0.5f)) + end + start;
    }

    static float EaseOutSine(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Sin(value * (Mathf.PI * 0.5f)) + start;
    }

    static float EaseInOutSine(float start, float end, float value)
    {
        end -= start;
        return -end * 0.5f * (Mathf.Cos(Mathf.PI * value) - 1f) + start;
    }

    static float EaseInExpo(float start, float end, float value)
    {
        end -= start;
        return end * Mathf.Pow(2f, 10f * (value - 1f)) + start;
    }

    static float EaseOutExpo(float start, float end, float value)
    {
        end -= start;
        return end * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
    }

    static float EaseInOutExpo(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return end * 0.5f * Mathf.Pow(2f, 10f * (value - 1f)) + start;
        }
        value--;
        return end * 0.5f * (-Mathf.Pow(2f, -10f * value) + 2f) + start;
    }

    static float EaseInCirc(float start, float end, float value)
    {
        end -= start;
        return -end * (Mathf.Sqrt(1f - value * value) - 1f) + start;
    }

    static float EaseOutCirc(float start, float end, float value)
    {
        value--;
        end -= start;
        return end * Mathf.Sqrt(1f - value * value) + start;
    }

    static float EaseInOutCirc(float start, float end, float value)
    {
        value /= 0.5f;
        end -= start;
        if (value < 1f)
        {
            return -end * 0.5f * (Mathf.Sqrt(1f - value * value) - 1f) + start;
        }
        value -= 2f;
        return end * 0.5f * (Mathf.Sqrt(1f - value * value) + 1f) + start;
    }

    static float EaseInBounce(float start, float end, float value)
    {
        end -= start;
        return end - EaseOutBounce(0f, end, 1f - value) + start;
    }

    static float EaseOutBounce(float start, float end, float value)
    {
        end -= start;
        if (value < 1f / 2.75f)
        {
            return end * (7.5625f * value * value) + start;
        }
        if (value < 2f / 2.75f)
        {
            value -= 1.5f / 2.75f;
            return end * (7.5625f * value * value + 0.75f) + start;
        }
        if (value < 2.5f / 2.75f)
        {
            value -= 2.25f / 2.75f;
            return end * (7.5625f * value * value + 0.9375f) + start;
        }
        value -= 2.625f / 2.75f;
        return end * (7.5625f * value * value + 0.984375f) + start;
    }

    static float EaseInOutBounce(float start, float end, float value)
    {
        end -= start;
        if (value < 0.5f)
        {
            return EaseInBounce(0f, end, value * 2f) * 0.5f + start;
        }
        return EaseOutBounce(0f, end, value * 2f - 1f) * 0.5f + end * 0.5f + start;
    }

    static float EaseInBack(float start, float end, float value)
    {
        end -= start;
        float s = 1.70158f;
        return end * value * value * ((s + 1f) * value - s) + start;
    }

    static float EaseOutBack(float start, float end, float value)
    {
        float s = 1.70158f;
        end -= start;
        value -= 1f;
        return end * (value * value * ((s + 1f) * value + s) + 1f) + start;
    }

    static float EaseInOutBack(float start, float end, float value)
    {
        float s = 1.70158f * 1.525f;
        end -= start;
        value /= 0.5f;
        if (value < 1f)
        {
            return end * 0.5f * (value * value * ((s + 1f) * value - s)) + start;
        }
        value -= 2f;
        return end * 0.5f * (value * value * ((s + 1f) * value + s) + 2f) + start;
    }

    static float PunchCurve(float amplitude, float value)
    {
        if (value == 0f || value == 1f)
        {
            return 0f;
        }
        float period = 0.3f;
        return amplitude * Mathf.Pow(2f, -10f * value) * Mathf.Sin(value * (2f * Mathf.PI) / period);
    }

    static float EaseInElastic(float start, float end, float value)
    {
        end -= start;
        if (value == 0f)
        {
            return start;
        }
        if (value == 1f)
        {
            return start + end;
        }
        float p = 0.3f;
        float s = p / 4f;
        value -= 1f;
        return -(end * Mathf.Pow(2f, 10f * value) * Mathf.Sin((value - s) * (2f * Mathf.PI) / p)) + start;
    }

    static float EaseOutElastic(float start, float end, float value)
    {
        end -= start;
        if (value == 0f)
        {
            return start;
        }
        if (value == 1f)
        {
            return start + end;
        }
        float p = 0.3f;
        float s = p / 4f;
        return end * Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - s) * (2f * Mathf.PI) / p) + end + start;
    }

    static float EaseInOutElastic(float start, float end, float value)
    {
        end -= start;
        if (value == 0f)
        {
            return start;
        }
        value /= 0.5f;
        if (value == 2f)
        {
            return start + end;
        }
        float p = 0.3f;
        float s = p / 4f;
        value -= 1f;
        if (value < 0f)
        {
            return -0.5f * (end * Mathf.Pow(2f, 10f * value) * Mathf.Sin((value - s) * (2f * Mathf.PI) / p)) + start;
        }
        return end * Mathf.Pow(2f, -10f * value) * Mathf.Sin((value - s) * (2f * Mathf.PI) / p) * 0.5f + end + start;
    }
}
