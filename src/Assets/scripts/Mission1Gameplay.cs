/*
 * Polls the plant boss's health. When it reaches zero, the method saves a mission flag, hides the
 * boss and animates the wall gate up to openY with a one-time sound. On later loads Start reads
 * the flag and places the gate open with the boss hidden at once, with no animation or sound. The
 * save key matches AltMission1's default, so that component can react to this outcome.
 */
using UnityEngine;

public class Mission1Gameplay : MonoBehaviour
{
    [Header("MISSION SAVE")]
    public string missionSaveKey = "Mission1_PlantBoss_Defeated";

    [Header("REFERENCES")]
    public EnemyHealth plantBossHealth;
    public GameObject plantBossObject;
    public Transform wallGate;

    [Header("GATE POSITIONS")]
    public float closedY;
    public float openY = 5f;
    public float gateOpenSpeed = 2f;

    [Header("AUDIO")]
    public AudioSource gateAudioSource;   // idle sound
    public AudioClip gateOpenSound;       // one-time sound

    /// <summary>
    /// Set from PlayerPrefs in Start and again in CompleteMission; it keeps Update from completing
    /// the mission twice.
    /// </summary>
    bool missionCompleted;

    bool openingGate;
    bool soundPlayed;

    void Start()
    {
        missionCompleted = PlayerPrefs.GetInt(missionSaveKey, 0) == 1;

        if (missionCompleted)
        {
            if (plantBossObject)
                plantBossObject.SetActive(false);

            if (wallGate)
            {
                Vector3 p = wallGate.position;
                p.y = openY;
                wallGate.position = p;
            }
        }
        else
        {
            if (plantBossObject)
                plantBossObject.SetActive(true);

            if (wallGate)
            {
                Vector3 p = wallGate.position;
                p.y = closedY;
                wallGate.position = p;
            }
        }
    }

    void Update()
    {
        // Uses <= 0, so health driven below zero by a large hit still counts as defeated.
        if (!missionCompleted &&
            plantBossHealth != null &&
            plantBossHealth.currentHealth <= 0f)
        {
            CompleteMission();
        }

        if (openingGate && wallGate != null)
        {
            // 🔊 PLAY OPEN SOUND ONLY ONCE
            if (!soundPlayed && gateAudioSource && gateOpenSound)
            {
                gateAudioSource.PlayOneShot(gateOpenSound);
                soundPlayed = true;
            }

            Vector3 pos = wallGate.position;
            // Each frame closes a deltaTime × speed fraction of the remaining gap, so the gate
            // slows as it nears openY.
            pos.y = Mathf.Lerp(pos.y, openY,
                               Time.deltaTime * gateOpenSpeed);
            wallGate.position = pos;

            // Lerp never quite arrives, so within 0.01 the gate is snapped and openingGate is
            // cleared to stop the animation.
            if (Mathf.Abs(pos.y - openY) < 0.01f)
            {
                pos.y = openY;
                wallGate.position = pos;
                openingGate = false;   // STOP UPDATE
            }
        }
    }

    void CompleteMission()
    {
        missionCompleted = true;

        // Saved immediately so the completion survives quitting before the gate finishes opening.
        PlayerPrefs.SetInt(missionSaveKey, 1);
        PlayerPrefs.Save();

        Debug.Log("✅ Mission 1 Completed - Plant Boss Defeated");

        if (plantBossObject)
            plantBossObject.SetActive(false);

        openingGate = true;
        soundPlayed = false;   // 🔊 ensure sound plays once
    }
}
