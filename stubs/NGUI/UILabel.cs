// Stand-in for UILabel (NGUI 3.x): a text widget; keeps its text.
public class UILabel : UIWidget
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			if (value == null) value = "";
			if (mText == value) return;
			mText = value;
			MarkAsChanged();
		}
	}
}
