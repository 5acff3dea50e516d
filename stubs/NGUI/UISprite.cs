// Stand-in for UISprite (NGUI 3.x): a widget showing a sprite of an atlas; keeps the atlas and sprite name.
public class UISprite : UIBasicSprite
{
	public UIAtlas atlas;
	string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set
		{
			if (mSpriteName == value) return;
			mSpriteName = value;
			MarkAsChanged();
		}
	}
}
