/*
 * Reads a saved mission flag at start. When it is set, the man object is hidden and the wall gate
 * animates up to openY. Otherwise the gate snaps to closedY and the man is shown. The default key
 * is the one Mission1Gameplay writes when its boss dies, so this component reflects that outcome.
 */
using UnityEngine;

public class AltMission1 : MonoBehaviour
{
    [Header("MISSION CHECK")]
    public string missionSaveKey = "Mission1_PlantBoss_Defeated";

    [Header("REFERENCES")]
    public Transform wallGate;
    public GameObject manObject;

    [Header("GATE POSITIONS")]
    public float closedY;
    public float openY = 5f;
    public float gateOpenSpeed = 2f;

    [Header("AUDIO")]
    public AudioSource gateAudioSource;   // idle sound
    public AudioClip gateOpenSound;       // one-time sound

    bool openingGate;
    bool soundPlayed;

    void Start()
    {
        bool missionCompleted =
            PlayerPrefs.GetInt(missionSaveKey, 0) == 1;

        if (missionCompleted)
        {
            if (manObject)
                manObject.SetActive(false);

            // gate continue opening
            openingGate = true;
            // Cleared so Update plays the open clip on the first frame of movement.
            soundPlayed = false;
        }
        else
        {
            // gate closed state
            if (wallGate)
            {
                Vector3 p = wallGate.position;
                p.y = closedY;
                wallGate.position = p;
            }

            // man visible
            if (manObject)
                manObject.SetActive(true);
        }
    }

    void Update()
    {
        if (openingGate && wallGate != null)
        {
            // 🔊 PLAY OPEN SOUND ONLY ONCE (when gate actually moves)
            if (!soundPlayed && gateAudioSource && gateOpenSound)
            {
                gateAudioSource.PlayOneShot(gateOpenSound);
                soundPlayed = true;
            }

            Vector3 pos = wallGate.position;

            // Each frame closes a deltaTime × speed fraction of the remaining gap, so the gate
            // eases out; at speed 2 and 60 fps about 3.3% of the gap closes per frame.
            pos.y = Mathf.Lerp(
                pos.y,
                openY,
                Time.deltaTime * gateOpenSpeed
            );

            wallGate.position = pos;

            // Lerp alone only approaches openY, so within 0.01 the gate is snapped and openingGate
            // is cleared to end the motion.
            if (Mathf.Abs(pos.y - openY) < 0.01f)
            {
                pos.y = openY;
                wallGate.position = pos;

                // 🔚 STOP UPDATE CALLS
                openingGate = false;
            }
        }
    }
}
