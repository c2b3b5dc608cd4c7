/*
 * Static bridge to an Android Java encoder class through AndroidJavaClass calls. Init looks up the
 * current Unity activity and the encoder class. Every other method calls Init first while jc is
 * null, so callers need not call it themselves. The activity object is passed to the calls that
 * take it (GetLocation, StartEncoder and UpdateGallery); the other calls pass only their own
 * arguments.
 */
using UnityEngine;

public class VideoEncoder : MonoBehaviour {

	static AndroidJavaClass androidJC;
	static AndroidJavaObject jo;
	static AndroidJavaClass jc;

	/// <summary>
	/// Overwrites all three fields on every call, while IsInited checks only jc.
	/// </summary>
	public static void Init(){
		androidJC = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		jo = androidJC.GetStatic<AndroidJavaObject>("currentActivity");
		jc = new AndroidJavaClass("com.crispy.videoencoder.VideoEncoder");

	}

	/// <summary>
	/// Returns true once jc has been created.
	/// </summary>
	public static bool IsInited(){
		return (jc == null) ? false : true;
	}
		
	public static string GetLocation(){
		if (jc == null) Init();
		return jc.CallStatic<string>("GetLocation", jo);
	}

	public static bool isFrameHandled(){
		if (jc == null) Init();
		return jc.CallStatic<bool>("isFrameHandled");
	}

	public static string GetChipset(){
		if (jc == null) Init();
		return jc.CallStatic<string>("GetChipset");
	}

	/// <summary>
	/// Passes every argument through unchanged; bitrate is 4000000 when omitted.
	/// </summary>
	public static void StartEncoder(string fname, bool cache, int fps, int w, int h, int idx, int bitrate = 4000000){
		if (jc == null) Init();
		jc.CallStatic("StartEncoder", jo, fname, cache, fps, w, h, idx, bitrate);
	}

	public static void AddFrame(string fname){
		if (jc == null) Init();
		jc.CallStatic("AddFrame", fname);
	}

	public static void FlushMem(){
		if (jc == null) Init();
		jc.CallStatic("FlushMem");
	}

	public static void AddFrameJPG(	byte[] col, int size){
		if (jc == null) Init();
		jc.CallStatic("AddFrameJPG", col, size);
	}

	public static string StopVideoEncoder()
	{
		if (jc == null) Init();
		// The returned string is logged and handed back as it is.
		string result = jc.CallStatic<string>("StopEncoder");
		Debug.Log("ENCODER RETURNED: " + result);
		return result;
	}

	public static void UpdateGallery(string path)
	{
		Debug.LogWarning("UpdateGallery!");
		if (jc == null) Init ();
		jc.CallStatic("UpdateGallery", jo, path);
		Debug.LogWarning("UpdateGallery END");
	}

	public static string GetExternalStorage(){
		if (jc == null) Init ();
		return jc.CallStatic<string>("GetExternalStorage");
	}

}
