/*
 * Makes the widget pixel-perfect after init and after each change, whenever a texture is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoSizeTexture : UITexture
{
    protected override void OnInit()
    {
        base.OnInit();
        if (mainTexture)
        {
            MakePixelPerfect();
        }
    }
    public override void MarkAsChanged()
    {
        base.MarkAsChanged();
        if (mainTexture)
        {
            MakePixelPerfect();
        }
    }
}
