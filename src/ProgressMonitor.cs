/*
 * Shows the progress object while inshare is set or any object in monitors is active in the
 * hierarchy, and hides it otherwise.
 */
using UnityEngine;

public class ProgressMonitor : MonoBehaviour {
    public static bool inshare;
    public GameObject[] monitors;
    public GameObject progress;
    void Update() {
        bool active = inshare;

        for (int i = 0; i < monitors.Length; i++) {
            if (monitors[i].activeInHierarchy) {
                active = true;
            }
        }
        if (progress.activeInHierarchy != active) {
            progress.SetActive(active);
        }
    }
}
