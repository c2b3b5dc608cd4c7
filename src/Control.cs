/*
 * Turns mouse and touch input into static state each frame: the current point, whether it is held,
 * just pressed or just released, the object under it, and a pinch or wheel zoom value. It also
 * plays shared sound clips. Update clears the flags and lets zoom take the frame. It then skips
 * input while a start-up delay runs. After that it reads the mouse and one touch, derives press
 * and release from changes in the held flag, and raycasts the GUI camera before the render camera.
 */
using UnityEngine;

[AddComponentMenu("Common/Control")]
public class Control : MonoBehaviour {
	[HideInInspector]public enum SWIPES{
		NOTHING,
		LEFT_2_RIGHT,
		RIGHT_2_LEFT,
		UP_2_DOWN,
		DOWN_2_UP
	};
	[HideInInspector]public float MAXSCALE = 5;
	[HideInInspector]public float minPinchSpeed  = 1.0f;
	[HideInInspector]public float MINSCALE = 1;
	[HideInInspector]public float speed = 1 ;
	[HideInInspector]public float varianceInDistances = 1;
	/// <summary>
	/// Negative when fingers spread or the wheel scrolls up, positive when fingers close or the
	/// wheel scrolls down, and zero otherwise.
	/// </summary>
	public static float zoom ;
	/// <summary>
	/// Set by a two-finger touch and cleared in Update only once no fingers remain, so taps stay
	/// blocked until every finger is lifted.
	/// </summary>
	public static bool zoom_mode;
	
	public static int gui_layer;
	[HideInInspector]public static Camera GUICam;
	[HideInInspector]public static Camera RenderCam;
	[HideInInspector]public static bool DontUseRendercam;
	public bool iDontUseRendercam;
	public Camera iGUICam;
	
	static AudioClip static_sfx_click;
	public AudioClip sfx_click;
	public AudioClip sfx_burn;
	public AudioClip sfx_break;
	public AudioClip sfx_explosion;
	static AudioClip static_sfx_burn;
	static AudioClip static_sfx_break;
	static AudioClip static_sfx_explosion;

	[HideInInspector]public static GameObject touching ;
	[HideInInspector]public static Vector3 touching_pos ;
	[HideInInspector]public static Vector2 touch ;
	[HideInInspector]public static Vector2 touchABS ;
	[HideInInspector]public static bool touch_on ;
	[HideInInspector]public static bool touch_press ;
	[HideInInspector]public static bool touch_rel ;
	[HideInInspector]public static bool back_press;
	/// <summary>
	/// Seconds of ignored input left after start or a level load.
	/// </summary>
	float blockall = 1.0f;
	public static Control Instance;

	void Start () {
		Instance = this;
		Resources.UnloadUnusedAssets();
		// The clips are copied to statics so the static Play methods can reach them without an
		// instance.
		static_sfx_click = sfx_click;
		static_sfx_burn = sfx_burn;
		static_sfx_break = sfx_break;
		static_sfx_explosion = sfx_explosion;

		touch_on = false;
		touch_press = false;
		touch_rel = false;
		
		touch = new Vector2(-1000, -1000);
		touchABS = new Vector2(-1000, -1000);
		
		RenderCam = (Camera) gameObject.GetComponent("Camera");
		GUICam = iGUICam;
		DontUseRendercam = iDontUseRendercam;
		
		gui_layer = LayerMask.NameToLayer("GUI");
	}
	
	/// <summary>
	/// Casts from the current touch point up to 10000 units. With DontUseRendercam set, only layers
	/// in the camera's culling mask can be hit. Returns the hit object and point, or null with a
	/// zero contact.
	/// </summary>
	public static GameObject RayCastCam(Camera cam, out Vector3 contact) {
		Vector3 loc = new Vector3(touch.x, touch.y, 0);
		Ray ray = cam.ScreenPointToRay(loc);
		RaycastHit hit = new RaycastHit();
		
		bool rc = false;
		
		if(DontUseRendercam)
			rc = Physics.Raycast(ray, out hit, 10000, cam.cullingMask);
		else
			rc = Physics.Raycast(ray, out hit, 10000);
		
		if(rc) {
			contact = hit.point;
			return hit.collider.gameObject;
		}
		
		contact = Vector3.zero;
		return null;
	}
	
	void mouseUpdate() {
		if(Input.GetMouseButton(0)) {
			touch_on = true;
			touch.x = Input.mousePosition.x;
			touch.y = Input.mousePosition.y;
			
			touchABS.x = Input.mousePosition.x;
			touchABS.y = Screen.height - Input.mousePosition.y;
		}
	}
	
	
	void touchUpdate() {
		if(Input.touchCount == 1){
			touch.x = Input.GetTouch(0).position.x;
			touch.y = Input.GetTouch(0).position.y;
			// A touch outside the screen is moved far away, and touch_on stays as Update reset it
			// unless the mouse already set it.
			if(touch.x >= 0 && touch.x < Screen.width &&
			   touch.y >= 0 && touch.y < Screen.height) {
				touch_on = true;
				touchABS.x = Input.GetTouch(0).position.x;
				touchABS.y = (Screen.height - Input.GetTouch(0).position.y);
			}
			else {
				touch.x = -100000;
				touch.y = -100000;
			}
		}
	}
	
	bool touchZoom () {
		zoom = 0;
		if(Input.touchCount == 2){
			var touch1 = Input.GetTouch(0);
			var touch2 = Input.GetTouch(1);

			var touchDeltaMag = (touch1.position - touch2.position).magnitude;
			var prevTouchDeltaMag = ((touch1.position - touch1.deltaPosition) - (touch2.position - touch2.deltaPosition)).magnitude;

			var deltaMagDiff = touchDeltaMag - prevTouchDeltaMag;
			
			// Example: fingers 110 px apart that were 100 px apart, on a 1000 px wide screen, give
			// -(10/1000)*50 = -0.5.
			zoom =(-deltaMagDiff/Screen.width)*50;

			zoom_mode = true;
			return true;
		}
		if (Input.GetAxis("Mouse ScrollWheel") > 0){
			zoom = -1;
		}
		if (Input.GetAxis("Mouse ScrollWheel") < 0){
			zoom = 1;
		}
		// Wheel zoom alone does not return true, so it does not stop taps.
		return zoom_mode;
	}
	
	/// <summary>
	/// One buzz; the other pattern is two.
	/// </summary>
	public void Vibration (bool other = false) {
		Handheld.Vibrate();
		if (other) Handheld.Vibrate();
	}

	public static void PlayClick () {
		Camera.main.GetComponent<AudioSource>().PlayOneShot(static_sfx_click);
	}
	public static void PlayBurn () {
		Camera.main.GetComponent<AudioSource>().PlayOneShot(static_sfx_burn);
	}
	public static void PlayBreak () {
		Camera.main.GetComponent<AudioSource>().PlayOneShot(static_sfx_break);
	}
	public static void PlayExplosion () {
		Camera.main.GetComponent<AudioSource>().PlayOneShot(static_sfx_explosion);
	}

	void OnLevelWasLoaded (int level) {
		touch_on = false;
		touch_rel = false;
		touch_press = false;
		touching = null;
		blockall = 1;
	}
	
	void Update () {
		// The previous held state is kept so that a press or release can be detected as a change.
		bool prev = touch_on;
		touch_on = false;
		touch_rel = false;
		touch_press = false;
		touching = null;

		back_press = Input.GetKeyDown(KeyCode.Escape);

		
		if(touchZoom() == true){
			if (Input.touchCount == 0)
				zoom_mode = false;
			if(Input.touchCount > 0) {
				touch.x = Input.GetTouch(0).position.x;
				touch.y = Input.GetTouch(0).position.y;
			}
			else {
				touch.x = -100000;
				touch.y = -100000;
			}
			return;
		}
		
		if(blockall > 0) {
			touching = null;
			blockall -= Time.deltaTime;
			return;
		}
		mouseUpdate();
		// The touch read runs after the mouse read, so the touch position wins when both are
		// present.
		touchUpdate();
		if(prev != touch_on) {
			if(touch_on) {
				touch_press = true;
			}
			else {
				touch_rel = true;
			}
		}
		
		if(touch_on || touch_rel || touch_press) {
			if(GUICam != null)
				touching = RayCastCam(GUICam, out touching_pos);
			if(touching == null && DontUseRendercam == false)
				touching = RayCastCam(RenderCam, out touching_pos);
			if(touching != null && touch_press) {
				// A press that starts on an object tagged BlockTouch or Player is dropped, but
				// touching still names that object.
				if(touching.tag == "BlockTouch" || touching.tag == "Player") {
					touch_on = false;
					touch_press = false;
					return;
				}
			}
		}
		else {
			touching = null;
			touching_pos = Vector3.zero;
		}
	}
}
