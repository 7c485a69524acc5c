// Stand-in for the Facebook SDK's IFacebook namespace (small working replacement): the callback
// types of FB.
namespace IFacebook
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate(FBResult result);
}
