// Stand-in for NGUI's UISprite (small working replacement): keeps the name of the atlas sprite it
// would draw.
using UnityEngine;

public class UISprite : UIBasicSprite
{
	[SerializeField] string mSpriteName;

	public string spriteName
	{
		get { return mSpriteName; }
		set { mSpriteName = value; }
	}
}
