/*
 * Drives a NavMeshAgent companion that follows the player in a 2.5D scene. Each Update first
 * samples whether the player moved, casts crouch rays and runs the idle lines. It then picks a
 * destination by zone: outside followRadius it moves back in, between ComfortRadius and
 * followRadius it picks a comfort point, and inside it stops. While the player moves, it repaths
 * to random points near the player every repathTime seconds. Speed, animator, facing and the Z
 * lock are set last from the same frame's state.
 */
using UnityEngine;
using UnityEngine.AI;

public class TaraAI : MonoBehaviour
{
    [Header("References")]
    public Transform player;
    public NavMeshAgent agent;
    public Animator animator;

    [Header("Radius Settings")]
    public float followRadius = 3f;
    public float comfortRadiusMultiplier = 0.6f;
    /// <summary>
    /// Beyond this distance the agent runs unless it is crouching, and HandleDistanceDialogue may
    /// log a line.
    /// </summary>
    public float runDistance = 6f;

    [Header("Speed Settings")]
    public float walkSpeed = 2.5f;
    public float runSpeed = 4.5f;
    public float crouchSpeed = 1.5f;

    [Header("Crouch Ray Points")]
    public Transform forwardRayPoint;
    public Transform roofRayPoint;

    public float forwardRayDistance = 0.8f;
    public float roofRayDistance = 1.2f;
    public LayerMask crouchMask;

    [Header("Repath")]
    public float repathTime = 1.5f;

    [Header("Dialogue Timing")]
    public float distanceDialogueCooldown = 5f;

    [Header("2.5D Lock")]
    public bool lockZAxis = true;
    public float fixedZ;

    private float timer;
    private Vector3 lastPlayerPos;
    private bool playerMoving;
    private bool settled;
    private bool isCrouching;

    private float idleTimer;
    /// <summary>
    /// There is one flag per entry of idleTimes in HandleIdleDialogues, so each idle line plays
    /// once per idle stretch.
    /// </summary>
    private bool[] idleFlags = new bool[6];

    private float distanceTalkTimer;

    /// <summary>
    /// With the defaults, the comfort radius is 3 × 0.6 = 1.8.
    /// </summary>
    private float ComfortRadius => followRadius * comfortRadiusMultiplier;

    void Start()
    {
        if (!agent) agent = GetComponent<NavMeshAgent>();
        if (!animator) animator = GetComponentInChildren<Animator>();

        // The agent does not rotate or re-orient the transform. Facing comes only from the scale
        // flip in HandleFlip.
        agent.updateRotation = false;
        agent.updateUpAxis = false;

        // Seeding the last position keeps the first frame from counting as player movement.
        lastPlayerPos = player.position;
    }

    void Update()
    {
        DetectPlayerMovement();
        HandleCrouchDetection();
        HandleIdleDialogues();

        float distance = Vector3.Distance(transform.position, player.position);

        // Example: at distance 7 with runDistance 6 and no crouch, isRunning is true and the speed
        // becomes runSpeed 4.5.
        bool isRunning = distance > runDistance && !isCrouching;

        // Set Agent Speed
        if (isCrouching)
            agent.speed = crouchSpeed;
        else
            agent.speed = isRunning ? runSpeed : walkSpeed;

        bool shouldMove = false;

        // With the defaults (follow radius 3, comfort radius 1.8): at distance 4 the agent moves
        // back in; at 2.5, or anywhere inside before it has settled, it picks a comfort point; at
        // 1 once settled, it stops.
        if (!playerMoving)
        {
            if (distance > followRadius)
            {
                settled = false;
                MoveIntoRadius();
                shouldMove = true;

                // Distance dialogue
                HandleDistanceDialogue(distance);
            }
            else if (!settled || distance > ComfortRadius)
            {
                MoveToComfortPoint();
                shouldMove = true;
            }
            else
            {
                // Clearing both the path and the velocity makes the agent stop at once instead of
                // coasting.
                agent.ResetPath();
                agent.velocity = Vector3.zero;
            }
        }
        else
        {
            ResetIdleDialogues();
            settled = false;
            // While the player keeps moving, a new random point is picked every repathTime, which
            // is 1.5 s by default.
            timer += Time.deltaTime;

            if (timer >= repathTime)
            {
                PickRandomPointInRadius();
                timer = 0f;
            }

            shouldMove = true;
        }

        UpdateAnimator(shouldMove, isRunning);
        HandleFlip();
        LockZ();
    }

    //   ========= CROUCH PROXIMITY RAY =========
    void HandleCrouchDetection()
    {
        bool forwardBlocked = Physics.Raycast(
            forwardRayPoint.position,
            forwardRayPoint.forward,
            forwardRayDistance,
            crouchMask
        );

        bool roofBlocked = Physics.Raycast(
            roofRayPoint.position,
            Vector3.up,
            roofRayDistance,
            crouchMask
        );

        // Either ray hitting something on crouchMask sets crouch for this frame. The value is
        // recomputed every frame.
        isCrouching = forwardBlocked || roofBlocked;
    }

    // ========= ANIMATOR =========
    void UpdateAnimator(bool moving, bool running)
    {
        animator.SetBool("Crouch", isCrouching);

        float animSpeed = 0f;

        // Speed is 0 when idle, 0.5 for walking or crouching and 1 for running. The 0.15 damp time
        // blends the value over frames.
        if (moving)
        {
            if (isCrouching)
                animSpeed = 0.5f;
            else
                animSpeed = running ? 1f : 0.5f;
        }

        animator.SetFloat("Speed", animSpeed, 0.15f, Time.deltaTime);
    }

    // ========= IDLE DIALOGUE =========
    void HandleIdleDialogues()
    {
        if (playerMoving)
        {
            idleTimer = 0f;
            return;
        }

        idleTimer += Time.deltaTime;

        // The break allows at most one line per frame, and the flags stop a line from repeating.
        // After 26 s standing still, the 15 s line and then the 25 s line will each have logged
        // once.
        float[] idleTimes = { 15, 25, 40, 60, 75, 90 };

        string[] idleTexts =
        {
            "TARA: Let's move.",
            "TARA: You are thinking something?",
            "TARA: Standing here won't help.",
            "TARA: You forgot how to move. Use A and D.",
            "TARA: This is not a meditation game.",
            "TARA: Fu** you, move bastard. Use A and D."
        };

        for (int i = 0; i < idleTimes.Length; i++)
        {
            if (idleTimer >= idleTimes[i] && !idleFlags[i])
            {
                Debug.Log(idleTexts[i]);
                idleFlags[i] = true;
                break;
            }
        }
    }

    void ResetIdleDialogues()
    {
        idleTimer = 0f;
        for (int i = 0; i < idleFlags.Length; i++)
            idleFlags[i] = false;
    }

    void HandleDistanceDialogue(float distance)
    {
        // This is called only from the outside-followRadius branch. The timer grows only while the
        // distance is at least runDistance and is not reset when the companion gets closer.
        if (distance < runDistance)
            return;

        distanceTalkTimer += Time.deltaTime;

        if (distanceTalkTimer < distanceDialogueCooldown)
            return;

        distanceTalkTimer = 0f;

        // The check passes about half the time, so on average one line plays every two cooldown
        // periods.
        if (Random.value > 0.5f)
        {
            string[] options = {
                "TARA: Don't run fast!",
                "TARA: Stop bastard!",
                "TARA: Hey! Slow down!",
                "TARA: Are you trying to leave me?",
                "TARA: Wait for me!",
                "TARA: You think I can teleport?",
                "TARA: This is not a race!",
                "TARA: Use your brain, not just legs."
            };

            Debug.Log(options[Random.Range(0, options.Length)]);
        }
    }

    // ========= PLAYER MOVEMENT =========
    void DetectPlayerMovement()
    {
        // This compares positions frame to frame, so movement under 0.01 units per frame counts as
        // standing still.
        playerMoving = Vector3.Distance(player.position, lastPlayerPos) > 0.01f;
        lastPlayerPos = player.position;
    }

    // ========= MOVE INTO FOLLOW RADIUS =========
    void MoveIntoRadius()
    {
        Vector3 dir = (transform.position - player.position).normalized;
        // Example: player at x = 0 and companion at x = 10 with followRadius 3 gives a target at x
        // = 2.8, just inside the radius on the companion's side.
        Vector3 targetPos = player.position + dir * (followRadius - 0.2f);

        // If no NavMesh point lies within 2 units of the target, the previous destination is kept.
        if (NavMesh.SamplePosition(targetPos, out NavMeshHit hit, 2f, NavMesh.AllAreas))
            agent.SetDestination(hit.position);
    }

    // ========= COMFORT DISTANCE =========
    void MoveToComfortPoint()
    {
        // The offset is only along X, which keeps targets on the 2.5D movement line.
        Vector3 randomX = new Vector3(
            Random.Range(-ComfortRadius, ComfortRadius),
            0,
            0
        );

        Vector3 targetPos = player.position + randomX;

        if (NavMesh.SamplePosition(targetPos, out NavMeshHit hit, 2f, NavMesh.AllAreas))
        {
            agent.SetDestination(hit.position);
            // settled is set only when the sample succeeds. A failed sample makes the same branch
            // try again next frame.
            settled = true;
        }
    }

    // ========= RANDOM MOVEMENT =========
    void PickRandomPointInRadius()
    {
        Vector3 randomX = new Vector3(
            Random.Range(-followRadius, followRadius),
            0,
            0
        );

        Vector3 targetPos = player.position + randomX;

        if (NavMesh.SamplePosition(targetPos, out NavMeshHit hit, 2f, NavMesh.AllAreas))
            agent.SetDestination(hit.position);
    }

    // ========= FLIP =========
    void HandleFlip()
    {
        // The ±0.05 dead zone keeps the last facing while the agent is nearly stopped. Facing is
        // mirrored through the Z scale.
        if (agent.velocity.x > 0.05f)
            transform.localScale = new Vector3(1, 1, 1);
        else if (agent.velocity.x < -0.05f)
            transform.localScale = new Vector3(1, 1, -1);
    }

    // ========= 2.5D LOCK =========
    void LockZ()
    {
        // This runs after the movement logic and forces Z back to fixedZ every frame the lock is
        // on.
        if (!lockZAxis) return;

        Vector3 pos = transform.position;
        pos.z = fixedZ;
        transform.position = pos;
    }

    // ========= DEBUG =========
    void OnDrawGizmosSelected()
    {
        // The yellow and red rays match the lengths and directions of the two crouch raycasts.
        if (forwardRayPoint)
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawRay(forwardRayPoint.position, forwardRayPoint.forward * forwardRayDistance);
        }

        if (roofRayPoint)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawRay(roofRayPoint.position, Vector3.up * roofRayDistance);
        }
    }
}
