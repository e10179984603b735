using UnityEngine;

public class BannerAnchor : MonoBehaviour
{
	// Whether the ad banner is showing; cleared when a purchase removes the ads.
	public static bool			BannerActive;
}
