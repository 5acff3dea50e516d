// Stand-in for UIWidget (NGUI 3.x): a sized, coloured rectangle of the UI; keeps its state and draws nothing.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	public int depth;
	public Pivot pivot = Pivot.Center;
	public bool autoResizeBoxCollider;
	protected Color mColor = Color.white;
	protected int mWidth = 100;
	protected int mHeight = 100;
	bool mInited;

	public Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { mColor.a = value; }
	}

	public int width
	{
		get { return mWidth; }
		set
		{
			if (mWidth == value) return;
			mWidth = value;
			OnSizeChanged();
		}
	}

	public int height
	{
		get { return mHeight; }
		set
		{
			if (mHeight == value) return;
			mHeight = value;
			OnSizeChanged();
		}
	}

	public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

	public virtual Texture mainTexture
	{
		get { return null; }
		set { }
	}

	/// <summary>
	/// Bottom-left, top-left, top-right, bottom-right, placed around the pivot and carried to world space by the transform.
	/// </summary>
	public virtual Vector3[] worldCorners
	{
		get
		{
			Vector3 min = LocalMin();
			Transform t = transform;
			return new Vector3[]
			{
				t.TransformPoint(new Vector3(min.x, min.y, 0f)),
				t.TransformPoint(new Vector3(min.x, min.y + mHeight, 0f)),
				t.TransformPoint(new Vector3(min.x + mWidth, min.y + mHeight, 0f)),
				t.TransformPoint(new Vector3(min.x + mWidth, min.y, 0f)),
			};
		}
	}

	public virtual void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex == null) return;
		width = tex.width;
		height = tex.height;
	}

	public virtual void MarkAsChanged() { }

	/// <summary>
	/// Fits the object's BoxCollider, if any, to the widget's rectangle.
	/// </summary>
	public void ResizeCollider()
	{
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		Vector3 min = LocalMin();
		box.center = new Vector3(min.x + mWidth * 0.5f, min.y + mHeight * 0.5f, 0f);
		box.size = new Vector3(mWidth, mHeight, 0f);
	}

	/// <summary>
	/// Runs once, when the widget is first enabled.
	/// </summary>
	protected virtual void OnInit()
	{
		if (autoResizeBoxCollider) ResizeCollider();
	}

	protected virtual void OnEnable()
	{
		if (mInited) return;
		mInited = true;
		OnInit();
	}

	void OnSizeChanged()
	{
		MarkAsChanged();
		if (autoResizeBoxCollider) ResizeCollider();
	}

	Vector3 LocalMin()
	{
		int p = (int)pivot;
		return new Vector3(-(p % 3) * 0.5f * mWidth, -(1f - (p / 3) * 0.5f) * mHeight, 0f);
	}
}
