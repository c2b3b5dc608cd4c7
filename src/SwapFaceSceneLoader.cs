using UnityEngine;
using UnityEngine.SceneManagement;

public class SwapFaceSceneLoader : MonoBehaviour {

	// Use this for initialization
	void Start () {

        // Switches straight to the face swap scene as soon as this scene starts.
        SceneManager.LoadScene("2DFaceSwapper");
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
