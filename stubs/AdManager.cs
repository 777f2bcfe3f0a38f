// Stand-in for the ad network: it shows no ad, and says on the screen when an interstitial is asked for.
using UnityEngine;

public static class AdManager
{
	public static void Init()
	{
	}

	public static void ShowInterstial(bool isRewarded)
	{
		Host.Output.WriteLine("[ad] an interstitial was asked for");
	}
}
