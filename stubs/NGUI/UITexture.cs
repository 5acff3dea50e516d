// Stand-in for UITexture (NGUI 3.x): a widget showing one texture; keeps the texture.
using UnityEngine;

public class UITexture : UIBasicSprite
{
	Texture mTexture;

	public override Texture mainTexture
	{
		get { return mTexture; }
		set
		{
			if (mTexture == value) return;
			mTexture = value;
			MarkAsChanged();
		}
	}
}
