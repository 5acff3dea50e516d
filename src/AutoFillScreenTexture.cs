/*
 * Sizes the texture widget from the desktop full size so that it covers the screen while keeping
 * the texture's aspect ratio. One side matches the screen and the other side is equal or larger.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AutoFillScreenTexture : UITexture
{
    public bool m_fillScreen;

    protected override void OnInit()
    {
        Adjust();
        base.OnInit();
    }

    void Adjust()
    {
        if (mainTexture)
        {
            Vector2 screenSize = UIMgr.desktopFullSize;

            float screen_aspect = screenSize.x / screenSize.y;
            float main_aspect = (float)mainTexture.width / (float)mainTexture.height;

            // When the texture is at least as wide in ratio as the screen, the height is matched
            // and the width overflows. For example, a 1920x1080 screen (1.78) with a 2:1 texture
            // gives height 1080 and width 2160.
            if(screen_aspect <= main_aspect)
            {
				Texture ipodTexture = ResourceManager.LoadTexture ("prefab/poster_1_pad");
                if(ipodTexture != null)
                {
                    // If the pad texture loaded and the screen ratio is below 1.4, that texture
                    // replaces the current one and is stretched to exactly the screen size,
                    // ignoring main_aspect.
                    if (screen_aspect < 1.4)
                    {
                        mainTexture = ipodTexture;
                        mHeight = (int)screenSize.y;
                        mWidth = (int)screenSize.x;
                    }
                    else
                    {
                        mHeight = (int)screenSize.y;
                        mWidth = Mathf.RoundToInt(mHeight * main_aspect);
                    }
                }
                else
                {
                    mHeight = (int)screenSize.y;
                    mWidth = Mathf.RoundToInt(mHeight * main_aspect);
                }
                
                
            }
            else
            {
                // When the screen is wider in ratio, the width is matched and the height
                // overflows. For example, 1920x1080 with a 4:3 texture gives height 1440.
                mWidth = (int)screenSize.x;
                mHeight = Mathf.RoundToInt(mWidth / main_aspect);
            }
        }
    }
}
