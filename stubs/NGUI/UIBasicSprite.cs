// Stand-in for UIBasicSprite (NGUI 3.x): the common base of UISprite and UITexture.
public abstract class UIBasicSprite : UIWidget
{
}
