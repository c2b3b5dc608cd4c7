/*
 * Keeps a single object alive across scenes that builds the face landmark detector from its model
 * file in a coroutine. While that runs, it shows the splash page's loading object if a splash page
 * exists.
 */
using UnityEngine;
using System;
using System.Collections;

public class DlibLoader : MonoBehaviour {
	public static DlibLoader Instance { get; private set;}
	/// <summary>
	/// Stays null until the load succeeds, so callers must check it.
	/// </summary>
	public DlibFaceLandmarkDetector.FaceLandmarkDetector faceLandmarkDetector { get; private set;}

	void OnEnable(){
		if (Instance != null && Instance != this) {
			Destroy(this.gameObject);
			return;
		}
		if (faceLandmarkDetector == null) {
			StartCoroutine(preloadFaceDetector());
		}

		Instance = this;
		DontDestroyOnLoad (this.gameObject);
	}

	IEnumerator preloadFaceDetector(){
		// Waiting one frame moves the splash lookup and the blocking load past OnEnable.
		yield return 0;

		SplashPage splash = GameObject.FindObjectOfType<SplashPage>();
		if (null != splash) {
			splash.LoadingGameObject.SetActive (true);
		}
		string path = DlibFaceLandmarkDetector.Utils.getFilePath ("shape_predictor_68_face_landmarks.dat");
		bool isException = false;
		try{
			faceLandmarkDetector = new DlibFaceLandmarkDetector.FaceLandmarkDetector (path);	
		}catch(Exception){
			isException = true;
		}	
		if (isException) {
			// A failed first load is retried once. A failed retry leaves no detector, and the
			// loading object is still hidden.
			try{
				faceLandmarkDetector = new DlibFaceLandmarkDetector.FaceLandmarkDetector (path);	
			}catch(Exception){
			}
		}
		if (null != splash) {
			splash.LoadingGameObject.SetActive (false);
		}
	}
}
