/*
 * Turns presses into effects on the photo surface. Update calls Click once at the start of each
 * mouse or touch press. Click then uses the press position in world space in one of two ways. In
 * burn mode it spawns a short-lived burn animation copy. Otherwise, if the point lies inside the
 * object's scaled x/z area and the photo, sprite and image states allow it, it swaps the face
 * sprite or starts the glass shatter, vibrates, and moves the SpeedDrop head. RemoveBurns and
 * DisableAnimations clear these effects.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class AnimController : MonoBehaviour {

    /// <summary>
    /// Selects burn mode in Click; the photo branch also requires it to be false.
    /// </summary>
    public bool allowBurn = false;

    public Animator BurnAnimator;
    public Animator GlassAnimator;
    public ParticleSystem Lightning;
    public GameObject StonePhotoShatter;
    public ParticleSystem Explosion;
    private float timer = 0f;
    /// <summary>
    /// Makes Click fire once per press: it is set on the first held frame and cleared only on
    /// mouse-up or a touch ending or being cancelled.
    /// </summary>
    private bool isPressed = false;

    private bool isGlass = false;

    public Animator WallAnimator;
    private bool needResetWall;

    public static AnimController Instance;

    private List<int> wallsList;

    protected void Awake()
    {
        Instance = this;
    }

    // Update is called once per frame
    protected void Update()
    {

        // A touch counts as held while its phase is neither Ended nor Canceled, so a held finger
        // does not retrigger Click.
        if (!isPressed && ((Input.GetMouseButton(0)) || ((Input.touchCount > 0) && (Input.touches[0].phase != TouchPhase.Ended) && (Input.touches[0].phase != TouchPhase.Canceled))))
        {
            isPressed = true;
            Click();
        }
        else if (Input.GetMouseButtonUp(0) || ((Input.touchCount > 0) && ((Input.touches[0].phase == TouchPhase.Ended) || (Input.touches[0].phase == TouchPhase.Canceled))))
        {
            isPressed = false;
        }

        timer -= Time.deltaTime;
        if (timer < 0f && needResetWall)
        {
            for (int i = 0; i < 9; i++)
            {

            }
        }
    }
    public void Click()
    {
        // When any touch exists, the first touch position is used instead of the mouse position.
        Vector3 mousePosScaled = Camera.main.ScreenToWorldPoint(Input.touchCount > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition);

        // The object's local scale acts as the clickable area; for example, scale x 4 accepts
        // world x between -2 and 2, and z is checked the same way.
        Vector3 parentSizes = gameObject.transform.localScale;
        if (allowBurn)
        {
            Debug.Log(mousePosScaled);
            Animator anim = Instantiate(BurnAnimator.gameObject).GetComponent<Animator>();
            // This name is what RemoveBurns matches to find and destroy the spawned copies.
            anim.gameObject.name = "NeedRemove";
            anim.gameObject.transform.SetParent(gameObject.transform);
            anim.transform.localPosition = new Vector3(mousePosScaled.x, BurnAnimator.transform.localPosition.y, mousePosScaled.z);
            // Sets the world x/y to the click while keeping the world z produced by the local
            // placement above.
            anim.transform.position = new Vector3(mousePosScaled.x, mousePosScaled.y, anim.transform.position.z);
            anim.transform.localScale = Vector3.one / 2f;
            anim.transform.rotation = BurnAnimator.transform.rotation;
            // The copy removes itself after 3 seconds unless RemoveBurns destroys it first.
            Destroy(anim.gameObject, 3f);
            anim.gameObject.SetActive(true);
            anim.Play("BurnAnimation");
			Control.PlayBurn ();

            
        }
        else if (mousePosScaled.x > -parentSizes.x / 2f && mousePosScaled.x < parentSizes.x / 2f && mousePosScaled.z > -parentSizes.z / 2f && mousePosScaled.z < parentSizes.z / 2f && !isGlass
            && PhotoSelector.Instance.gameObject.activeInHierarchy && SwapFaces.Instance._originSprite != null && !allowBurn && SwapFaces.Instance.newImage.color.a != 0)
        {
            // Any null among the nine _isPlaying slots chooses the effect path; if none are null,
            // only Vibration(true) runs.
            bool haveNulls = false;
            for (int i = 0; i < 9; i++)
            {
                if (PhotoSelector.Instance._isPlaying[i] == null)
                    haveNulls = true;
            }
            if (haveNulls)
            {
                    Debug.Log("1");
                    Debug.Log("2");
                    Debug.Log("3");
                    // A swapped sprite takes priority; only without one does the glass shatter
                    // play, and isGlass then blocks this branch until StopGlass runs.
                    if (SwapFaces.Instance._swappedSprite != null)
                    {
                        Debug.Log("4");
                        SwapFaces.Instance.SetSprite();
                    }
                    else
                    {
                        isGlass = true;
                        StonePhotoShatter.gameObject.SetActive(true);

                        
                        // Stopping and rebinding before activation makes the glass animation start
                        // again from its initial state.
                        GlassAnimator.StopPlayback();
                        GlassAnimator.Rebind();
                        GlassAnimator.gameObject.SetActive(true);


                    }
                Control.Instance.Vibration();
            }
            else
            {
                Control.Instance.Vibration(true);
            }

                // Runs for every click that passes the area check, whichever vibration path was
                // taken; the head keeps its own y.
                SpeedDrop.Instance.headPos = new Vector3(mousePosScaled.x, SpeedDrop.Instance.headPos.y, mousePosScaled.z);
            
        }
        
    }

    /// <summary>
    /// Only resets the glass effect; burn copies are cleared separately by RemoveBurns.
    /// </summary>
    public void DisableAnimations()
    {
        StopGlass();
    }



    public void RemoveBurns()
    {
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            Transform item = gameObject.transform.GetChild(i);
            // Matches by exact name, so any child named NeedRemove is destroyed, not just the
            // copies spawned by Click.
            if (item.name == "NeedRemove")
                Destroy(item.gameObject);
        }
    }

    /// <summary>
    /// Reverses the glass setup in Click and clears isGlass, which allows the photo branch to
    /// respond again.
    /// </summary>
    protected void StopGlass()
    {
        isGlass = false;
        StonePhotoShatter.gameObject.SetActive(false);
        GlassAnimator.StopPlayback();
        GlassAnimator.Rebind();
        GlassAnimator.gameObject.SetActive(false);
    }
}
