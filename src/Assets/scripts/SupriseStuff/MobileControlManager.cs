using UnityEngine;

public class MobileControlManager : MonoBehaviour
{
    [Header("Platform")]
    public bool isMobileControls = false;

    [Header("Mobile Buttons")]
    public GameObject swordButton;
    public GameObject handButton;

    // Chest / gate in reach: show the hand button instead of the sword button, and back
    public void SwordHandChange()
    {
        bool handShown = handButton.activeSelf;

        handButton.SetActive(!handShown);
        swordButton.SetActive(handShown);
    }
}
