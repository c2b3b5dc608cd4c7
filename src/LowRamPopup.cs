/*
 * Hides the attached game object by deactivating it, without destroying it.
 */
using UnityEngine;

public class LowRamPopup: MonoBehaviour

{
    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
