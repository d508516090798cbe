/*
 * Dissolves a skinned mesh when Space is pressed. Start caches the renderer's materials, Update
 * starts at most one coroutine at a time, and the coroutine raises the "_DisolveSpeed" shader
 * float from 0 towards 1 on every cached material at a fixed interval. The coroutine reference is
 * cleared at the end so that another press can run it again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class DisolveScript : MonoBehaviour
{
    [Header("References")]
    public SkinnedMeshRenderer skinnedMesh;
    private Material[] skinnedMaterials;

    [Header("Dissolve Settings")]
    public float dissolveRate = 0.0125f;
    public float refreshRate = 0.025f;

    private Coroutine dissolveCoroutine;

    void Start()
    {
        if (skinnedMesh != null)
        {
            // Reading the renderer's materials array gives per-renderer material instances, so the
            // SetFloat calls change only this mesh and not other objects that share the same
            // material asset.
            skinnedMaterials = skinnedMesh.materials;
        }
    }

    void Update()
    {
        // Press Space only to start dissolve
        if (Input.GetKeyDown(KeyCode.Space) && dissolveCoroutine == null)
        {
            // The null check blocks a second coroutine from starting while one is still running,
            // because two would raise the value at double speed.
            dissolveCoroutine = StartCoroutine(DissolveCo());
        }
    }

    IEnumerator DissolveCo()
    {
        if (skinnedMaterials.Length > 0)
        {
            float counter = 0f;

            // With the default values the counter reaches 1 after about 80 steps of 0.0125, and
            // each step waits 0.025 s, so the dissolve takes roughly 2 seconds. The last value
            // written can be slightly above 1.
            while (counter < 1f)
            {
                counter += dissolveRate;

                for (int i = 0; i < skinnedMaterials.Length; i++)
                {
                    skinnedMaterials[i].SetFloat("_DisolveSpeed", counter);
                }

                yield return new WaitForSeconds(refreshRate);
            }
        }

        // Reset coroutine reference to allow re-call
        dissolveCoroutine = null;
    }
}
