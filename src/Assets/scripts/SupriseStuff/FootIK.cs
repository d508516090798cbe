using UnityEngine;

public class FootIK : MonoBehaviour
{
    [Header("IK Targets")]
    public Transform leftFootTarget;
    public Transform rightFootTarget;

    [Header("Settings")]
    public LayerMask groundLayer;
    public float footOffset = 0.1f;
    public float raycastDistance = 1.5f;
    public float lerpSpeed = 15f;

    private Vector3 lFootPos, rFootPos;
    private Quaternion lFootRot, rFootRot;

    void Update()
    {
        // Raycast for Left Foot
        Vector3 lRayOrigin = transform.TransformPoint(Vector3.left * 0.2f + Vector3.up);
        SolveFootIK(lRayOrigin, ref lFootPos, ref lFootRot, leftFootTarget);

        // Raycast for Right Foot
        Vector3 rRayOrigin = transform.TransformPoint(Vector3.right * 0.2f + Vector3.up);
        SolveFootIK(rRayOrigin, ref rFootPos, ref rFootRot, rightFootTarget);
        
    }

    void SolveFootIK(Vector3 rayOrigin, ref Vector3 targetPos, ref Quaternion targetRot, Transform ikTarget)
    {
        RaycastHit hit;
        // With the default distance of 1.5 from a start 1 unit up, ground up to 0.5 below the root
        // is found.
        if (Physics.Raycast(rayOrigin, Vector3.down, out hit, raycastDistance, groundLayer))
        {
            // Calculate position
            targetPos = hit.point;
            targetPos.y += footOffset; // Prevents sinking into the floor

            // Calculate rotation based on the slope
            targetRot = Quaternion.FromToRotation(Vector3.up, hit.normal) * transform.rotation;

            // Smoothly move the IK target to the sampled ground
            ikTarget.position = Vector3.Lerp(ikTarget.position, targetPos, Time.deltaTime * lerpSpeed);
            ikTarget.rotation = Quaternion.Lerp(ikTarget.rotation, targetRot, Time.deltaTime * lerpSpeed);
        }
        else
        {
            // If no ground found, return to a neutral position
            ikTarget.position = Vector3.Lerp(ikTarget.position, rayOrigin + Vector3.down * 0.5f, Time.deltaTime * lerpSpeed);
        }
    }


}
