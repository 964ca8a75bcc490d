// Stand-in for LeanTween (outside code): the alpha tween of a UI rect. It fades every graphic under
// the rect to the given alpha, linearly, on the DOTween stand-in's runner.
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LTDescr
{
    internal Tween tween;
}

public static class LeanTween
{
    public static LTDescr alpha(RectTransform rectTrans, float to, float time)
    {
        var graphics = rectTrans.GetComponentsInChildren<Graphic>(true);
        var from = new List<float>();
        var tween = new Tween(rectTrans, time, () =>
        {
            from.Clear();
            foreach (var g in graphics) from.Add(g.color.a);
        }, t =>
        {
            for (int i = 0; i < graphics.Length; i++)
            {
                if (graphics[i] == null) continue;
                var c = graphics[i].color;
                c.a = from[i] + (to - from[i]) * t;
                graphics[i].color = c;
            }
        });
        return new LTDescr { tween = tween.SetEase(Ease.Linear) };
    }
}
