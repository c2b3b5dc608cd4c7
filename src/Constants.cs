/*
 * Holds shared static values: contact, ad, rating and sharing addresses, the default stamp text,
 * the largest orthographic camera size, and three lol thresholds for ads, photo selection and web
 * photos.
 */
using UnityEngine;

public class Constants {
	public static readonly string EMAIL_LOW_RATE_ME = "contact@studio.example";
	public static readonly string CUSTOM_AD_LINK = "http://ads.studio.example/getAdvert.php";
	public static readonly string RATE_APP_URL = "market://details?id=com.examplestudio.swapface";
	public static readonly string SHARE_APP_URL = "https://play.google.com/store/apps/details?id=com.examplestudio.swapface";

	public static readonly string STAMP_DEF_MSG = "BUSTED";

	public static readonly float ORTHOSIZE_MAX = 6;

	public static readonly int LOLS_FOR_ADS = 35;
	public static readonly int LOLS_FOR_PHOTO_SELECT = 1;
	public static readonly int LOLS_FOR_WEB_PHOTO = 2;
}
