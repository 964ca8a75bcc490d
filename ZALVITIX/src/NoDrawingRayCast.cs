/*
 * A UI Graphic that draws nothing, since its mesh is always cleared and dirty marking is ignored,
 * yet it can still be hit by UI raycasts.
 */
using UnityEngine;
using UnityEngine.UI;
 
public class NoDrawingRayCast : Graphic
{
    public override void SetMaterialDirty()
    {
        //do nothing
    }
 
    public override void SetVerticesDirty()
    {
        //do nothing
    }
 
    protected override void OnPopulateMesh(VertexHelper vh)
    {
        vh.Clear();
    }
}
