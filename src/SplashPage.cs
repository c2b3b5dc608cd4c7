/*
 * Preloads the face landmark detector on the splash screen and then opens the face swap scene. The
 * detector's file is processed on a background thread while the main thread polls its doneProccess
 * flag each frame; if starting that work throws, the detector is built directly from the file path
 * instead. Only after the detector is ready are the activateAfter objects switched on and the
 * loading object hidden. Devices reporting under 1000 MB of memory skip preloading, and LoadNext
 * shows them a low-memory popup rather than loading the scene.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

using DlibFaceLandmarkDetector;
using System;
using System.Threading;

public class SplashPage : MonoBehaviour {

    public GameObject LoadingGameObject;
    /// <summary>
    /// Static, so a detector loaded on an earlier visit is reused and not preloaded again.
    /// </summary>
    public static FaceLandmarkDetector faceLandmarkDetector;
    public GameObject lowRamPopup;

    public GameObject[] activateAfter;

    // Use this for initialization
    void Start()
    {
        //device with ram lower than 1GB
        if (SystemInfo.systemMemorySize < 1000) {
            // On such devices activateAfter objects are never activated by this class.
            return;
        }
        if (faceLandmarkDetector == null)
        {
            StartCoroutine(preloadFaceDetector());
        }
    }

    private IEnumerator LoadingScreen(AsyncOperation async)
    {
        LoadingGameObject.SetActive(true);
        while (!async.isDone)
        {
            yield return 0;
        }
        LoadingGameObject.SetActive(false);
    }

    public void LoadNext()
    {
        //device with ram lower than 1GB
        if (SystemInfo.systemMemorySize < 1000)
        {
            lowRamPopup.SetActive(true);
            return;
        }
        LoadingGameObject.SetActive(true);

        StartCoroutine(LoadingScreen(SceneManager.LoadSceneAsync("2DFaceSwapper")));
    }

    private IEnumerator preloadFaceDetector()
    {
        // Waits a frame and then a second so the splash draws before the heavy load starts.
        yield return 0;
        LoadingGameObject.SetActive(true);
        System.GC.Collect();
        // First, the current scene completes the drawing process.
        yield return new WaitForSeconds(1.0f);

        string dat_filepath = DlibFaceLandmarkDetector.Utils.getFilePath ("shape_predictor_68_face_landmarks.dat");

        bool isException = false;

        try
        {
            faceLandmarkDetector = new FaceLandmarkDetector();
            // Highest priority background thread, so it does not keep the application alive on
            // exit.
            var myThread = new Thread(() =>
            {
                faceLandmarkDetector.TestProcessing(dat_filepath);
            })
            { Priority = System.Threading.ThreadPriority.Highest, IsBackground = true };
            myThread.Start();
        }
        catch (Exception)
        {
            isException = true;
        }

        if (isException)
        {
            // Fallback builds the detector from the file path on this thread, with no polling
            // afterwards.
            faceLandmarkDetector = new FaceLandmarkDetector(dat_filepath);
        }
        else
        {
            // Polls once per frame until the detector marks its processing done.
            while (!faceLandmarkDetector.doneProccess)
            {
                yield return 0;
            }
        }

        for (int i = 0; i < activateAfter.Length; i++)
        {
            activateAfter[i].SetActive(true);
        }

        LoadingGameObject.SetActive(false);
    }
}
