/*
 * Holds one static IIAP instance for the whole program and hands it out on request. It asks that
 * instance to validate a fixed list of eleven product ids and reports whether any came back
 * validated.
 */
using UnityEngine;
using Zenmetor.IAP;

public class IAPUtil
{
    private static IIAP _iap = new IAPCocoa();
	private static string[] PoductList = {"com.zenmetor.ewarriors4.hc_10",
										  "com.zenmetor.ewarriors4.hc_20",
            							  "com.zenmetor.ewarriors4.hc_30",
										  "com.zenmetor.ewarriors4.hc_40",
										  "com.zenmetor.ewarriors4.hc_50",
										  "com.zenmetor.ewarriors4.hc_60",
										  "com.zenmetor.ewarriors4.hc_70",
										  "com.zenmetor.ewarriors4.hc_80",
										  "com.zenmetor.ewarriors4.hc_90",
										  "com.zenmetor.ewarriors4.hc_100",
										  "com.zenmetor.ewarriors4.hc_110"};
	
	public static IIAP GetIAPInstance()
	{
		return _iap;
	}
	
	public static void InitIAP()
	{
		// IsIAPValidated is true only once the instance reports at least one validated product, so
		// call this first.
		_iap.ValidateProducts(PoductList);
	}
	
	public static bool IsIAPValidated ()
	{
		return _iap.GetValidatedProductsCount() > 0;
	}
}
