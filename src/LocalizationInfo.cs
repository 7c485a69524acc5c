using System.Globalization;

/// <summary>
/// The device's locale settings.
/// </summary>
public class LocalizationInfo
{
	/// <summary>
	/// Two-letter country code of the device's region, e.g. "US"; empty when the region is not
	/// known.
	/// </summary>
	public static string GetCountry()
	{
		try
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
		catch (System.ArgumentException)
		{
			return string.Empty;
		}
	}
}
