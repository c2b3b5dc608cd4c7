using UnityEngine;

/// <summary>
/// Requires a VoiceRepeater on this same GameObject; Init looks it up with GetComponent.
/// </summary>
public class ExampleVoiceRepeaterSprite : MonoBehaviour {
    private VoiceRepeater repeater;		//to work need the VoiceRepeater component
    public Sprite[] sprites;
    public SpriteRenderer sRender;
    public GameObject hear;

    /// <summary>
    /// Needs at least two entries: index 0 is shown while listening and index 1 while talking.
    /// </summary>
    public GameObject[] debugTxt = new GameObject[2]; //just for DEGUG

    private int freqMax = 44100;	//Max sample/s
    private bool init;              //to Init the voice need 1s after the Start() ==> solved in Update()


    private void Start() {

        Init();		//see below

    }


    private void Init() {
        repeater = GetComponent<VoiceRepeater>();	//need to add the component on the same gameObject
                                                    //register all the Events
        repeater.RegisterStartListen(StartListen);
        repeater.RegisterStartTalking(StartTalking);
        repeater.RegisterEndTalking(StopTalking);
        repeater.RegisterTalking(Talk);
        repeater.RegisterTalkingLevelMute(Mute);


        // Without microphone permission, init stays false, so Update calls Init again on the next
        // frame and re-registers the handlers each time.
        if (!Application.HasUserAuthorization(UserAuthorization.Microphone))
            return;
        //need to set manually the sampleRate (44100) on Android, because Unity set default at 16000 that is very low quality
        AudioSettings.outputSampleRate = freqMax;
        
        debugTxt[0].SetActive(false);	//just for DEGUB
        debugTxt[1].SetActive(false);
        init = true;
        // Talking starts only after the sample rate is set and the markers are hidden.
        if (init)
            repeater.StartTalking(freqMax, null);	//Start Talking with the max frequency 44100;

    }

    //because the StartTalking() was called on Start,  but the clip isn't corrrectly initialized
    //I need to wait the correct initialization (about 1s) before the Start() to call the Init() and then the StartTalking(freqMax)
    void Update() {
        // Keeps retrying Init each frame until it gets past the permission check.
        if (!init)
            Init();

    }

    //how the event StartListen() is called, I set my textMesh on the GameObject
    void StartListen() {

        hear.GetComponent<Renderer>().material.color = Color.red;
        debugTxt[0].SetActive(true);
        debugTxt[1].SetActive(false);
    }

    //how the event StartTalking() is called, I set my textMesh on the GameObject
    void StartTalking() {
        hear.GetComponent<Renderer>().material.color = Color.green;
        debugTxt[0].SetActive(false);
        debugTxt[1].SetActive(true);
    }

    //how the event StopTalking() is called, I set my textMesh on the GameObject
    void StopTalking() {
        // Index 0 is the closed-mouth picture shown when talking ends, so sprites must not be
        // empty.
        sRender.sprite = sprites[0];
        debugTxt[0].SetActive(false);
        debugTxt[1].SetActive(false);
    }

    //the event Talking is called after the repeater.StartTalking() to sort of the level of sound and to set the sprite I need
    //the level of sound less than repeater.mute is to set the first sprite


    void Talk(float sound) {
        // Thresholds scale with the mute level. For example, with mute 0.01, a level above 0.09
        // shows sprites[3], above 0.05 shows sprites[2], and anything else shows sprites[1]. At
        // least four sprites are needed.
        if (sound > repeater.mute * 9) {
            sRender.sprite = sprites[3];
        } else if (sound > repeater.mute * 5) {
            sRender.sprite = sprites[2];
        } else {
            sRender.sprite = sprites[1];
        }
    }

    //this event is coupled with Talking() to detect the mute level of the microphone
    void Mute(float sound) {

    }
}
