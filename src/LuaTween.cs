/*
 * Wraps DOTween so Lua can start tweens on transforms and UI components and tune them with a text
 * parameter string. Each Do method casts the component to the type its tween needs, starts the
 * tween and passes it to CheckParam. CheckParam attaches the optional completion callback, then
 * applies key and value pairs through AppendParam. DoRotateAlways skips that step and sets up an
 * endless loop. StopNormal and StopAllTween kill tweens, optionally completing them first.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

[SLua.CustomLuaClassAttribute]
public class LuaTween
{

    public LuaTween(){
    }

    /// <summary>
    /// comp must be a Transform, because the as cast yields null for any other component type.
    /// </summary>
    public static void DoScale(Component comp, Vector3 v3, float duration, string param, System.Action fn)
    {
        var tween = (comp as Transform).DOScale(v3, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoMove(Component comp, Vector3 v3, float duration, string param, System.Action fn)
    {
        var tween = (comp as Transform).DOMove(v3, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoLocalMove(Component comp, Vector3 v3, float duration, string param, System.Action fn)
    {
        var tween = (comp as Transform).DOLocalMove(v3, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoAnchorMove(Component comp, Vector3 v3, float duration, string param, System.Action fn)
    {
        var tween = (comp as RectTransform).DOAnchorPos3D(v3, duration);
        CheckParam(param, tween, fn);
    }

    /// <summary>
    /// mode is cast straight to DOTween's RotateMode enum, so Lua passes its integer value.
    /// </summary>
    public static void DoRotate(Component comp, Vector3 v3, float duration, int mode, string param, System.Action fn)
    {
        var tween = (comp as Transform).DORotate(v3, duration, (RotateMode)mode);
        CheckParam(param, tween, fn);
    }

    public static void DoRotateAlways(Component comp, Vector3 v3, float duration)
    {
        // SetRelative treats v3 as an offset from the current rotation, and -1 loops with Restart
        // and a linear ease repeat it forever; the tween is not returned, so it runs until
        // something kills it.
        var tween = (comp as Transform).DORotate(v3, duration)
            .SetRelative()
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart);
    }

    public static void DoFade(Component comp, float value, float duration, string param, System.Action fn)
    {
        var tween = (comp as Graphic).DOFade(value, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoFadeGroup(Component comp, float value, float duration, string param, System.Action fn)
    {
        var tween = (comp as CanvasGroup).DOFade(value, duration);
        CheckParam(param, tween, fn);
    }


    public static void DoColor(Component comp, Color c, float duration, string param, System.Action fn)
    {
        var tween = (comp as Graphic).DOColor(c, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoSlider(Component comp, float value, float duration, string param, System.Action fn)
    {
        var tween = (comp as Slider).DOValue(value, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoFill(Component comp, float value, float duration, string param, System.Action fn)
    {
        var tween = (comp as Image).DOFillAmount(value, duration);
        CheckParam(param, tween, fn);
    }

    public static void StopNormal(Component comp, bool complete)
    {
        comp.DOKill(complete);
    }

    public static void StopAllTween(bool complete)
    {
        DOTween.KillAll(complete);
    }

    public static void DoOffsetMax(RectTransform v, Vector2 value, float duration, string param, System.Action fn)
    {
        // Getter and setter lambdas over v let DOTween animate offsetMax from its current value to
        // value.
        var tween = DOTween.To(() => v.offsetMax, x => v.offsetMax = x, value, duration);
        CheckParam(param, tween, fn);
    }

    public static void DoOffsetMin(RectTransform v, Vector2 value, float duration, string param, System.Action fn)
    {
        var tween = DOTween.To(() => v.offsetMin, x => v.offsetMin = x, value, duration);
        CheckParam(param, tween, fn);
    }



    [SLua.DoNotToLuaAttribute]
    public static void CheckParam(string param, Tweener t, System.Action fn)
    {
        // The callback is attached before any parsing, so it stays in place even when the
        // parameter string is empty or rejected.
        if (fn != null)
        {
            t.OnComplete<Tweener>(() =>
            {
                fn();
            });
        }
        if (string.IsNullOrEmpty(param)) return;
        // param holds comma-separated key,value pairs; for example SetEase,6,SetDelay,0.5 splits
        // into four parts and applies (SetEase,6) and (SetDelay,0.5).
        string[] str = param.Split(',');
        // An odd part count means some key lacks its value, so the string is logged and none of
        // its pairs are applied.
        if (str.Length % 2 != 0) { TinyTeam.Debuger.TTDebuger.LogError("tween param is error:" + param); return; }
        for (int i = 0, n = str.Length / 2; i < n; i++)
        {
            AppendParam(str[i * 2], str[(i * 2) + 1], t);
        }
    }

    [SLua.DoNotToLuaAttribute]
    public static void AppendParam(string key, string value, Tweener t)
    {
        // Keys not listed are ignored; values go through int, float or bool Parse, which throw on
        // text they cannot read.
        switch (key)
        {
            case "SetEase":
                t.SetEase((Ease)int.Parse(value));
                break;
            case "SetDelay":
                t.SetDelay(float.Parse(value));
                break;
            case "SetLoops":
                // The loop value packs count and type as count&type; for example 3&1 calls
                // SetLoops(3, (LoopType)1).
                var arr = value.Split('&');
                t.SetLoops(int.Parse(arr[0]), (LoopType)int.Parse(arr[1]));
                break;
            case "SetRelative":
                // The value is ignored here, but a placeholder is still needed to keep the pair
                // count even.
                t.SetRelative();
                break;
            case "SetAutoKill":
                t.SetAutoKill(bool.Parse(value));
                break;

        }
    }

}
