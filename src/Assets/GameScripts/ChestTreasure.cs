/*
 * Opens a chest once and saves that in PlayerPrefs under "Chest_" plus chestID, so a reloaded
 * scene shows it already open and spawns no treasure. OpenChest sets the flags and saves first,
 * then a coroutine rotates the lid while a timed Invoke spawns every treasure prefab in a row.
 * isOpenedAlready is public so other scripts can ignore opened chests.
 */
using UnityEngine;
using System.Collections;
public class ChestTreasure : MonoBehaviour
{
    [Header("Chest ID")]
    public int chestID;

    [Header("Chest Parts")]
    public Transform chestTop;
    [Header("Rotation Settings")]
    public float openRotationX = 65f;
    public float openDuration = 0.8f;

    [Header("Treasure")]
    public Transform treasureSpawnPoint;
    public GameObject[] treasurePrefabs;
    public float treasureSpawnTime = 0.4f;

    public GameObject textE;
    public bool isOpenedAlready = false;

    private bool isOpened = false;
    private bool treasureSpawned;

    void Start()
    {
        if (PlayerPrefs.GetInt("Chest_" + chestID, 0) == 1)
        {
            isOpened = true;
            isOpenedAlready = true;
            treasureSpawned = true;
            SetChestInstantOpen();
        }
    }

    public void OpenChest()
    {
        
        if (isOpened) return;

        isOpened = true;
        PlayerPrefs.SetInt("Chest_" + chestID, 1);
        isOpenedAlready = true;
        StartCoroutine(OpenChestRoutine());
    }

    IEnumerator OpenChestRoutine()
    {
        float elapsed = 0f;
        Quaternion startRot = chestTop.localRotation;
        Quaternion targetRot = Quaternion.Euler(openRotationX, 0f, 0f);

        // Treasure appears treasureSpawnTime seconds after the lid starts moving, separate from
        // the rotation loop. With the defaults, that is 0.4 s into a 0.8 s opening.
        Invoke(nameof(SpawnAllTreasures), treasureSpawnTime);

        while (elapsed < openDuration)
        {
            elapsed += Time.deltaTime;
            chestTop.localRotation = Quaternion.Lerp(startRot, targetRot, elapsed / openDuration);
            yield return null;
        }

        // Snaps the lid to the exact open pose. This also covers an openDuration of zero or less,
        // where the loop never runs.
        chestTop.localRotation = targetRot;
    }

    void SpawnAllTreasures()
    {
        if (treasureSpawned) return;
        treasureSpawned = true;

        for (int i = 0; i < treasurePrefabs.Length; i++)
        {
            // Each prefab sits 0.3 units further right than the one before. For example, the third
            // (i = 2) lands 0.6 to the right of the spawn point.
            Vector3 offset = Vector3.right * (0.3f * i);
            Instantiate(
                treasurePrefabs[i],
                treasureSpawnPoint.position + offset,
                Quaternion.identity
            );
        }
    }

    void SetChestInstantOpen()
    {
        chestTop.localRotation = Quaternion.Euler(openRotationX, 0f, 0f);
    }
}
