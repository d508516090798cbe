/*
 * Tracks whether the sword is in hand. ToggleSword only fires an Animator trigger; the animation
 * events SwordDraw_Event and SwordPut_Event swap the hip and hand objects and set isSwordDrawn,
 * which PlayerController2_5D reads.
 */
using UnityEngine;

public class Sword_Drawn : MonoBehaviour
{
    [Header("Animator")]
    public Animator animator;

    [Header("Sword Objects")]
    public GameObject swordOnHip;
    public GameObject swordInHand;

    [Header("State")]
    public bool isSwordDrawn = false;

    [Header("Platform")]
    private bool isMobile = false;
    public MobileControlManager MobileControlManager;

    void Start()
    {
        // Default: sword on hip
        swordOnHip.SetActive(true);
        swordInHand.SetActive(false);
        isSwordDrawn = false;
    }

    void Update()
    {
        // Toggle sword with "R" key when not using mobile controls
        if (!isMobile && Input.GetKeyDown(KeyCode.R))
        {
            ToggleSword();
        }

        // Read after the key check, so a mode switch applies from the next frame;
        // MobileControlManager must be assigned.
        isMobile = this.MobileControlManager.isMobileControls;

    }

    public void ToggleSword()
    {
        // isSwordDrawn stays false until the draw event fires, so a second press mid-animation
        // fires SwordDrawn again.
        if (!isSwordDrawn)
        {
            // Trigger draw animation
            animator.SetTrigger("SwordDrawn");
        }

        else
        {
            animator.SetTrigger("SwordPut");
        }
        
    }

    // 2.5D ANIMATION TOGGLER CALLBACKS FROM ANIMATION EVENTS -------------------------------
    public void SwordDraw_Event()
    {
        swordOnHip.SetActive(false);
        swordInHand.SetActive(true);
        isSwordDrawn = true;
    }
    public void SwordPut_Event()
    {
        swordOnHip.SetActive(true);
        swordInHand.SetActive(false);
        isSwordDrawn = false;
    }
}
