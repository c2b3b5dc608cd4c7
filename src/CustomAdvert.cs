/*
 * Fetches an advert description as JSON through Downloader, then downloads its image and exposes
 * it as ad_spr together with adlink. GetAd starts the text download and Update polls both pipes
 * each frame. The image URL is chosen by device memory. Any failure sets connection_failed and a
 * three-second timer, after which GetAd runs again.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniJSON;

public class CustomAdvert : MonoBehaviour
{
	public static CustomAdvert instance;

	[HideInInspector]public bool ad_ready = false;
	[HideInInspector]public Sprite ad_spr;
	[HideInInspector]
	public string adlink;

	string adurl;

	[HideInInspector]
	public bool connection_failed = false;
	float errortimer = 0;

	Downloader.Pipe p_ad;
	Downloader.Pipe p_img;

	void Awake()
	{
		instance = this;
	}

    void Start ()
	{
        GetAd();
    }

	public void GetAd()
	{
		connection_failed = false;

		p_ad = Downloader.instance.Download(Constants.CUSTOM_AD_LINK, "adlink.txt", true);
	}


	void Update ()
	{
		if(p_img!=null)
		if(p_img.ready)
		{
			if(p_img.outputSprite!=null)
			{
				ad_spr = p_img.outputSprite;
				ad_ready = true;
			}
			else
			{
				errortimer = 3;
				connection_failed = true;
			}
			// Clearing the pipe makes each finished download handled exactly once.
			p_img = null;
		}

		if(p_ad!=null)
		if(p_ad.ready)
		{
			// A reply shorter than five characters is treated like a network error.
			if(p_ad.error!=null || p_ad.outputText == null || p_ad.outputText.Length < 5)
			{
				errortimer = 3;
				connection_failed = true;
			}
			else
			{
				adurl = string.Empty;
				adlink = string.Empty;

				// An answer without the expected fields leaves adurl or adlink empty, so it is
				// retried below.
				try
				{
					var dict = Json.Deserialize(p_ad.outputText) as Dictionary<string, object>;

					if(dict["status"].Equals("OK"))
					{
						var dataarr = dict["data"] as List<object>;
						var adObj = dataarr[0] as Dictionary<string, object>;
						// Devices reporting under 600 MB of system memory get the smaller image.
						if(SystemInfo.systemMemorySize < 600)
							adurl = adObj["little_image_url"].ToString();
						else
							adurl = adObj["image_url"].ToString();
						adlink = adObj["link_url"].ToString();
					}
				}
				catch(System.Exception)
				{
				}

				if(adurl == string.Empty || adlink == string.Empty)
				{
					errortimer = 3;
					connection_failed = true;
				}
				else
				{
					// The cache file name comes from the URL's hash code.
					p_img = Downloader.instance.Download(adurl, "f"+adurl.GetHashCode()+".jpg", false);
				}

			}
			p_ad = null;
		}

		// Counts down from 3 seconds; reaching zero restarts the whole fetch.
		if(errortimer>0)
		{
			errortimer -= Time.deltaTime;
			if(errortimer<=0)
			{
				GetAd();
			}
		}

	}


}
