/*
 * Casts a short ray each frame from rayOrigin against chestLayer to find an unopened chest. On
 * desktop it shows that chest's prompt and opens it on the interact key. On mobile the prompt
 * stays hidden, SwordHandChange is called once when entering chest range and once when leaving it,
 * and OpenChestMobileButton opens the targeted chest. Only one chest is tracked at a time, and
 * looking away clears its prompt.
 */
using UnityEngine;

public class PlayerChestRay : MonoBehaviour
{
    public Transform rayOrigin;
    public float rayDistance = 1.5f;
    public LayerMask chestLayer;
    public KeyCode interactKey = KeyCode.E;

    ChestTreasure currentChest;
    MobileControlManager mobileManager;

    bool chestModeActive = false;

    void Start()
    {
        mobileManager = FindObjectOfType<MobileControlManager>();
    }

    void Update()
    {
        RaycastHit hit;
        bool hitChest = false;

        if (Physics.Raycast(rayOrigin.position, rayOrigin.forward, out hit, rayDistance, chestLayer))
        {
            ChestTreasure chest = hit.collider.GetComponent<ChestTreasure>();

            if (chest != null && !chest.isOpenedAlready)
            {
                hitChest = true;
                // When the ray moves straight from one chest to another, the old prompt is hidden
                // before the new one is shown.
                if (currentChest != chest)
                {
                    ClearChestText();
                    currentChest = chest;
                    currentChest.textE.SetActive(!IsMobile());
                }

                if (!IsMobile() && Input.GetKeyDown(interactKey))
                {
                    chest.OpenChest();
                }
            }
        }

        if (IsMobile())
        {
            // chestModeActive turns this into an edge trigger, so SwordHandChange runs only on the
            // two transitions, not every frame.
            if (hitChest && !chestModeActive)
            {
                chestModeActive = true;
                mobileManager.SwordHandChange();
            }
            else if (!hitChest && chestModeActive)
            {
                chestModeActive = false;
                mobileManager.SwordHandChange();
            }
        }

        if (!hitChest)
        {
            ClearChestText();
        }
    }

    bool IsMobile()
    {
        // With no MobileControlManager in the scene, desktop input is assumed.
        if (mobileManager == null) return false;
        return mobileManager.isMobileControls;
    }
    public void OpenChestMobileButton()
    {
        if (!IsMobile()) return;
        if (currentChest == null) return;
        currentChest.OpenChest();
    }

    void ClearChestText()
    {
        if (currentChest != null)
        {
            currentChest.textE.SetActive(false);
            currentChest = null;
        }
    }

    void OnDrawGizmos()
    {
        if (rayOrigin == null) return;

        Gizmos.color = Color.green;
        Gizmos.DrawRay(rayOrigin.position, rayOrigin.forward * rayDistance);
    }
}
