// Stand-in for UISpriteData (NGUI 3.x): one sprite's entry in an atlas.
[System.Serializable]
public class UISpriteData
{
	public string name = "Sprite";
	public int width;
	public int height;
}
