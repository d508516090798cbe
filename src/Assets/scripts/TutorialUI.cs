using UnityEngine;

public class TutorialUI : MonoBehaviour
{
    public float showTime = 20f;

    private string tutorialKey = "TutorialShown";

    void Start()
    {
        // Check if tutorial already shown
        if (PlayerPrefs.GetInt(tutorialKey, 0) == 1)
        {
            // Destroy immediately if already shown
            Destroy(gameObject);
            // Destroy takes effect at the end of the frame; returning here avoids scheduling
            // DisableTutorial on an object that is going away.
            return;
        }

        // Show tutorial
        gameObject.SetActive(true);

        // Destroy after showTime seconds and mark as shown
        Invoke(nameof(DisableTutorial), showTime);
    }

    void DisableTutorial()
    {
        // Marked as shown only after the full showTime. Leaving the scene earlier means it shows
        // again next time.
        PlayerPrefs.SetInt(tutorialKey, 1);
        PlayerPrefs.Save();

        Destroy(gameObject); // 🔥 completely remove tutorial
    }
}
