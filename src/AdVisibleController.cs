/*
 * Hides the banner every frame on screens whose shorter side is under 750 pixels, and asks for it
 * again on disable unless the GooglePaymentManager.DEL_ADS preference is nonzero.
 */
using UnityEngine;

public class AdVisibleController : MonoBehaviour
{
	private bool needHideAd;

	private int _screenMinSize = -1;

	private void OnEnable()
	{
		if (_screenMinSize == -1)
		{
			_screenMinSize = Screen.width;
			if (_screenMinSize > Screen.height)
			{
				_screenMinSize = Screen.height;
			}
		}
		needHideAd = _screenMinSize < 750;
	}

	private void Update()
	{
		if (needHideAd)
		{
			ShowAdmob.Instance.HideASAP();
		}
	}

	private void OnDisable()
	{
		if (PlayerPrefs.GetInt(GooglePaymentManager.DEL_ADS) == 0)
		{
			ShowAdmob.Instance.ShowASAP();
		}
	}
}
