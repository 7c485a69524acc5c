// Stand-in for NGUI's UILabel (small working replacement): keeps its text and measures it with
// NGUIText's plain metric; with Overflow.ResizeFreely (the default here) it takes the printed size.
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] int mMaxLineCount = 0;
	[SerializeField] Overflow mOverflow = Overflow.ResizeFreely;
	[SerializeField] int mSpacingX = 0;
	[SerializeField] int mSpacingY = 0;

	public bool applyGradient = false;
	public Color gradientTop = Color.white;
	public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public bool supportEncoding = true;

	string mProcessedText;
	Vector2 mPrintedSize;

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			ProcessText();
		}
	}

	/// <summary>
	/// Most lines shown, 0 for no limit.
	/// </summary>
	public int maxLineCount
	{
		get { return mMaxLineCount; }
		set { mMaxLineCount = Mathf.Max(value, 0); ProcessText(); }
	}

	public override int width
	{
		get { return base.width; }
		set { base.width = value; ProcessText(); }
	}

	public override int height
	{
		get { return base.height; }
		set { base.height = value; ProcessText(); }
	}

	/// <summary>
	/// Size of the shown text in pixels.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			if (mProcessedText == null) ProcessText();
			return mPrintedSize;
		}
	}

	/// <summary>
	/// Loads this label's settings into NGUIText.
	/// </summary>
	public void UpdateNGUIText()
	{
		NGUIText.fontSize = mFontSize;
		NGUIText.spacingX = mSpacingX;
		NGUIText.spacingY = mSpacingY;
		NGUIText.maxLines = mMaxLineCount;
		NGUIText.encoding = supportEncoding;
		bool free = mOverflow == Overflow.ResizeFreely;
		NGUIText.rectWidth = free ? 1000000f : mWidth;
		NGUIText.rectHeight = (free || mOverflow == Overflow.ResizeHeight) ? 1000000f : mHeight;
	}

	void ProcessText()
	{
		UpdateNGUIText();
		string final;
		NGUIText.WrapText(mText, out final);
		mProcessedText = final;
		mPrintedSize = NGUIText.CalculatePrintedSize(final);
		if (mOverflow == Overflow.ResizeFreely)
			SetDimensions(Mathf.CeilToInt(mPrintedSize.x), Mathf.CeilToInt(mPrintedSize.y));
		else if (mOverflow == Overflow.ResizeHeight)
			SetDimensions(mWidth, Mathf.CeilToInt(mPrintedSize.y));
	}
}
