/*
 * Eases this object's local Y toward closedY or openY after CloseGate or OpenGate, and idles once
 * it arrives.
 */
using UnityEngine;

public class SmoothGateY : MonoBehaviour
{
    [Header("Gate Positions")]
    public float closedY;
    public float openY = 5f;
    public float moveSpeed = 2f;

    bool isMoving;
    float targetY;

    public void CloseGate()
    {
        targetY = closedY;
        isMoving = true;
    }

    public void OpenGate()
    {
        targetY = openY;
        isMoving = true;
    }

    void Update()
    {
        if (!isMoving)
            return;

        Vector3 pos = transform.localPosition;
        // Covers a fixed share of the remaining gap each frame (moveSpeed 2 at 0.02 s gives 4%),
        // so the 0.01 snap is what ends the move.
        pos.y = Mathf.Lerp(pos.y, targetY, Time.deltaTime * moveSpeed);

        if (Mathf.Abs(pos.y - targetY) < 0.01f)
        {
            pos.y = targetY;
            isMoving = false;
        }

        transform.localPosition = pos;
    }
}
