/*
 * Shows the face image and spawns bubble sprites at the mouth while VoiceRepeater is in its
 * talking state, and hides the image while it listens. Start waits one frame and 0.2 s; Init then
 * registers the callbacks and, only with microphone permission, starts the repeater at 44100 Hz.
 * StopTalking restarts the repeater, so listening and talking alternate. OnEnable and OnDisable
 * restart and stop that loop only once init is true.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class VoiceMouthCropFaceSync : MonoBehaviour
{
	public Image mainImg;
	public Sprite[] animSprites;
	public GameObject animBubblePref;

	[HideInInspector]
	public Vector3 mouthCenter;
	[HideInInspector]
	public RectTransform canvasRect;

	private AudioSource audioSrc;
	private FaceRotator faceRotator;
	private Image statusSpot;
	private VoiceRepeater repeater;
	private bool init = false;
	/// <summary>
	/// Used both as the audio output rate and in every repeater.StartTalking call.
	/// </summary>
	int freqMax = 44100;

	IEnumerator Start()
	{
		if (null != GameObject.Find("statusSpot"))
		{
			statusSpot = GameObject.Find("statusSpot").GetComponent<Image>();			
		}
        // Init runs only after one frame and a further 0.2 s; until then init is false, so
        // OnEnable and OnDisable skip the repeater.
        yield return 0;
        yield return new WaitForSeconds(0.2f);

		faceRotator = GetComponent<FaceRotator>();

		Init();

	}

	void OnEnable()
	{
		mainImg.enabled = false;
		AudioSettings.outputSampleRate = freqMax;
		if (init) repeater.StartTalking(freqMax);
	}

	void Init()
	{
		repeater = GetComponent<VoiceRepeater>();
		repeater.RegisterStartListen(this.StartListen);
		repeater.RegisterStartTalking(this.StartTalking);
		repeater.RegisterEndTalking(this.StopTalking);
		repeater.RegisterTalking(this.Talk);
		repeater.RegisterTalkingLevelMute(this.Mute);

		if(!Application.HasUserAuthorization(UserAuthorization.Microphone)){ 
			return; 
		}
		init = true;
		audioSrc = GetComponent<AudioSource>();
		repeater.StartTalking(freqMax);
	}

	private void StartListen()
	{
		if( null != statusSpot ) statusSpot.enabled = true;
		mainImg.enabled = false;
	}

	private void StartTalking()
	{
		if (null != statusSpot) statusSpot.enabled = false;
		mainImg.enabled = true;
		if (null != faceRotator) faceRotator.Clear();

		// StopAllCoroutines in StopTalking ends this early if talking stops first.
		StartCoroutine("AutoTalk");
	}

	private void StopTalking()
	{
		if(null!=statusSpot) statusSpot.color = Color.white;
		StopAllCoroutines();
		mainImg.enabled = false;
		// Restarts the repeater right away, so each talk is followed by another listen.
		repeater.StartTalking(freqMax);
	}

	private void Talk(float sound)
	{
	}

	private void Mute(float sound)
	{
	}

	void OnDisable()
	{
		// Before Init, or without microphone permission, nothing listens and audioSrc is unset.
		if (!init) return;
		repeater.StopTalking();
		audioSrc.Stop();
	}

	IEnumerator AutoTalk()
	{
		float soundLength = getSoundDuration(0);
		// One bubble per 0.1 s of the clip, truncated; a 2.35 s clip gives 23 bubbles spawned 0.1
		// s apart.
		int numOfBubbles = (int)(soundLength/0.1f);
		for (int i = 0; i < numOfBubbles; i++) {
			GameObject go = Instantiate(animBubblePref) as GameObject;
			RectTransform goRect = go.GetComponent<RectTransform>();
			// canvasRect and mouthCenter are not set in this class; each bubble is placed at
			// mouthCenter in world space.
			goRect.SetParent(canvasRect);
			goRect.localScale = new Vector3(0.2f, 0.2f, 1);
			go.GetComponent<Image>().sprite = animSprites[Random.Range(0, animSprites.Length)];
			go.GetComponent<Image>().SetNativeSize();
			go.transform.position = mouthCenter;
			yield return new WaitForSeconds(0.1f);
		}

		yield return 0;
	}

	public float getSoundDuration(int x)
	{
        // Reads the AudioSource's current clip; audioSrc is set only in Init, after the permission
        // check.
        return audioSrc.clip.length;
	}
}
