// Stand-in for the MoPub SDK's callback receiver (not rebuilt): there are no ads here, so the only
// event ever raised is the failed load that answers a request.
using System;
using UnityEngine;

public class MoPubManager : MonoBehaviour
{
	public static event Action interstitialDidLoadAdEvent;
	public static event Action interstitialDidFailToLoadAdEvent;
	public static event Action interstitialDidDismissEvent;

	internal static void RaiseInterstitialDidFailToLoad()
	{
		if (interstitialDidFailToLoadAdEvent != null)
		{
			interstitialDidFailToLoadAdEvent();
		}
	}
}
