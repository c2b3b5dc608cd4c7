/*
 * Answers whether Unity reports any network route, carrier or local.
 */
using UnityEngine;

public static class Util
{
	public static bool IsInternetConnection()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
