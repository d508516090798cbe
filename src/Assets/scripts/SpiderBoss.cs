/*
 * Boss AI for a 2.5D fight, run from Update as a series of phases. It stays dormant until the
 * player is within lockRange, then closes the gates, shows the health bar and enables the
 * NavMeshAgent. In stage one it chases and melee-attacks. When health falls to
 * stageTwoHealthPercent, a coroutine grows it and swaps its material; after that it keeps its
 * distance and throws balls while the player is above it. DealDamage, SpawnBall and ThrowBall are
 * public for animation events. On death it reopens the gates and deactivates itself after a delay.
 */
using UnityEngine;
using UnityEngine.AI;
using System.Collections;

public class SpiderBoss : MonoBehaviour
{
    [Header("References")]
    public Transform player;
    public NavMeshAgent agent;
    public Animator animator;
    public SkinnedMeshRenderer skinnedMesh;
    EnemyHealth enemyHealth;
    CapsuleCollider capsuleCollider;

    // ---------------- GATES ----------------
    [Header("Gates")]
    public SmoothGateY[] gates;
    public GameObject healthCanvasObject;

    [Header("Fight Start")]
    public float lockRange = 4f;
    bool fightStarted;

    // ---------------- RANGES ----------------
    [Header("Ranges")]
    public float detectRange = 8f;
    public float attackRange = 1.5f;

    // ---------------- MOVEMENT ----------------
    [Header("Movement")]
    public float chaseSpeed = 3.5f;

    // ---------------- ATTACK ----------------
    [Header("Attack")]
    public Transform attackPoint;
    public float attackRadius = 0.8f;
    public LayerMask playerLayer;
    public float attackCooldown = 2f;

    [Header("Damage")]
    public int stageOneDamage = 20;
    public int stageTwoDamage = 35;

    // ---------------- STAGE 2 ----------------
    [Header("Stage Two")]
    [Range(0f, 1f)]
    public float stageTwoHealthPercent = 0.5f;
    public float stageTwoScaleMultiplier = 1.4f;
    public float stageTwoScaleDuration = 1.2f;
    public Material stageTwoMaterial;
    bool stageTwoStarted;
    bool stageTwoTransforming;

    // ---------------- BALL ATTACK ----------------
    [Header("Stage 2 – Ball Attack")]
    public GameObject ballPrefab;
    public Transform mouthPoint;
    public int ballsPerCycle = 3;

    // ---------------- COOLDOWNS ----------------
    public float ballCooldown = 4f;
    public float ballRange = 6f;
    public float yHeightThreshold = 1.5f;

    // ---------------- 2.5D ----------------
    [Header("2.5D")]
    public float fixedZ;

    // ---------------- STATE ----------------
    [Header("Stage 2 – Distance Control")]
    public float maintainDistance = 3f;   // jaha tak boss player se distance rakhe

    // ---------------- VISUALS ----------------
    [Header("Visual")]
    public float baseScale = 0.4f;

    float attackTimer;
    float ballTimer;
    bool isThrowing;
    int ballsThrown;
    GameObject currentBall;

    // ---------------- DEATH ----------------
    bool deathHandled;
    [Header("Death")]
    public float deathDisableDelay = 2.5f;

    // ---------------- START ----------------
    void Start()
    {
        // The agent neither rotates the boss nor aligns it to the navmesh; facing comes from the
        // z-scale sign set in HandleFlip.
        agent.updateRotation = false;
        agent.updateUpAxis = false;
        agent.enabled = false;

        enemyHealth = GetComponent<EnemyHealth>();
        capsuleCollider = GetComponent<CapsuleCollider>();

        if (healthCanvasObject)
            healthCanvasObject.SetActive(false);
    }

    // ---------------- UPDATE ----------------
    void Update()
    {
        if (!fightStarted)
        {
            CheckFightStart();
            return;
        }

        // Checked before all other logic, so once EnemyHealth reports death no movement or attack
        // runs; HandleDeath's flag makes later frames no-ops.
        if (enemyHealth.isDie)
        {
            HandleDeath();
            return;
        }

        // Z is forced to fixedZ every frame to hold the boss on the 2.5D plane whatever the agent
        // does.
        LockZ();

        if (!stageTwoStarted)
            CheckStageTwoTrigger();

        // During the growth coroutine the agent is off, so movement, attacks and flipping wait
        // until it finishes.
        if (stageTwoTransforming)
            return;

        float distance = Vector3.Distance(transform.position, player.position);

        if (stageTwoStarted)
        {
            ballTimer += Time.deltaTime;
            HandleStageTwoAttacks(distance);
        }

        // Chasing pauses during a throw, and in stage two while the player is inside
        // maintainDistance, so it does not overwrite the retreat destination set by
        // HandleStageTwoAttacks.
        if (!isThrowing && !(stageTwoStarted && distance < maintainDistance))
        {
            if (distance <= detectRange)
                ChasePlayer(distance);
            else
                agent.ResetPath();
        }

        HandleFlip();
        animator.SetFloat("Speed", agent.velocity.magnitude, 0.1f, Time.deltaTime);
    }

    // ---------------- FIGHT START ----------------
    void CheckFightStart()
    {
        if (Vector3.Distance(transform.position, player.position) <= lockRange)
        {
            fightStarted = true;

            foreach (var g in gates)
                g.CloseGate();

            if (healthCanvasObject)
                healthCanvasObject.SetActive(true);

            agent.enabled = true;
            animator.SetTrigger("Awake");
        }
    }

    // ---------------- STAGE 2 TRIGGER ----------------
    void CheckStageTwoTrigger()
    {
        float percent = enemyHealth.currentHealth / enemyHealth.maxHealth;

        // Runs only until this sets stageTwoStarted, because Update stops calling the check after
        // that, so the transform starts once.
        if (percent <= stageTwoHealthPercent)
        {
            stageTwoStarted = true;
            StartCoroutine(StageTwoTransform());
        }
    }

    // ---------------- STAGE 2 TRANSFORM ----------------
    IEnumerator StageTwoTransform()
    {
        stageTwoTransforming = true;

        agent.ResetPath();
        agent.enabled = false;

        animator.SetTrigger("StageTwo");

        Vector3 startScale = transform.localScale;
        float t = 0f;

        // The target size is absolute, 0.4 × 1.4 = 0.56 by default, and keeps the sign of the
        // current z scale so facing survives the growth.
        float scaleMag = baseScale * stageTwoScaleMultiplier;
        Vector3 targetScale = new Vector3(
            scaleMag,
            scaleMag,
            startScale.z < 0 ? -scaleMag : scaleMag
        );

        // t rises by deltaTime / duration, so growth takes about stageTwoScaleDuration seconds;
        // Vector3.Lerp clamps t if it passes 1 on the last frame.
        while (t < 1f)
        {
            t += Time.deltaTime / stageTwoScaleDuration;
            transform.localScale = Vector3.Lerp(startScale, targetScale, t);
            yield return null;
        }

        if (skinnedMesh && stageTwoMaterial)
            skinnedMesh.material = stageTwoMaterial;

        agent.enabled = true;
        stageTwoTransforming = false;
    }

    // ---------------- STAGE 2 ATTACK CONTROL ----------------
  void HandleStageTwoAttacks(float distance)
{
    float yDiff = player.position.y - transform.position.y;
    // The player counts as above only when more than yHeightThreshold higher, 1.5 units by
    // default.
    bool playerAbove = yDiff > yHeightThreshold;

    // 🔴 PLAYER NEECHE AAYA → CANCEL BALL ATTACK
    if (isThrowing && !playerAbove)
    {
        CancelBallAttack();
        // Cancelling destroys the held ball and ends the cycle, and the return skips this frame's
        // retreat check.
        return;   // movement & re-start blocked while cancelling
    }

    // ▶ START BALL ATTACK (ONLY IF PLAYER IN RANGE + ABOVE)
    if (!isThrowing &&
        playerAbove &&
        distance <= ballRange &&
        ballTimer >= ballCooldown)
    {
        ballTimer = 0f;
        // Stays true until ThrowBall counts ballsPerCycle throws or CancelBallAttack runs.
        isThrowing = true;
        ballsThrown = 0;

        agent.ResetPath();
        animator.SetTrigger("Throw");
    }

    // 🔥 DISTANCE MAINTENANCE
    if (!isThrowing)
    {
        if (distance < maintainDistance)
        {
            // Picks a point 2 units straight away from the player; for example, with the boss at x
            // 5 and the player at x 4 on the same height, the target is x 7.
            Vector3 dir = (transform.position - player.position).normalized;
            Vector3 safePoint = transform.position + dir * 2f;
            safePoint.z = fixedZ;

            agent.SetDestination(safePoint);
        }
    }
}


    // ---------------- ANIMATION EVENTS ----------------
    public void SpawnBall()
    {
        // Parented to mouthPoint so the ball follows the mouth until ThrowBall detaches it;
        // currentBall holds only the most recent ball.
        currentBall = Instantiate(ballPrefab, mouthPoint.position, Quaternion.identity);
        currentBall.transform.SetParent(mouthPoint);
        currentBall.GetComponent<BallDamage>().Init(player);
    }

    public void ThrowBall()
    {
        // A throw event with no held ball, for example after a cancel destroyed it, does nothing.
        if (!currentBall)
            return;

        currentBall.transform.SetParent(null);
        currentBall.GetComponent<BallDamage>().ThrowTowards(player.position);

        ballsThrown++;

        if (ballsThrown >= ballsPerCycle)
            StartCoroutine(EndThrowCycle());
    }

    IEnumerator EndThrowCycle()
    {
        // Clears isThrowing one frame after the last throw, so chasing resumes on the following
        // frame.
        yield return null;
        ballsThrown = 0;
        isThrowing = false;
    }

    void CancelBallAttack()
    {
        if (currentBall)
            Destroy(currentBall);

        isThrowing = false;
        ballsThrown = 0;
    }

    // ---------------- CHASE LOGIC ----------------
    void ChasePlayer(float distance)
    {
        agent.speed = chaseSpeed;

        // The destination keeps the boss's own y and fixedZ, so only x follows the player.
        if (distance > attackRange)
        {
            agent.SetDestination(new Vector3(player.position.x, transform.position.y, fixedZ));
        }
        else
        {
            agent.ResetPath();
            // The timer only advances while the player is in range and is not reset when the
            // player leaves, so time in range adds up; with a cooldown of 2, Attack fires once 2 s
            // in range have accrued.
            attackTimer += Time.deltaTime;

            if (attackTimer >= attackCooldown)
            {
                attackTimer = 0f;
                animator.SetTrigger("Attack");
            }
        }
    }

    // ---------------- EARTHQUAKE / ANOTHER ATTACK DAMAGE ----------------
    public void DealDamage()
    {
        int damage = stageTwoStarted ? stageTwoDamage : stageOneDamage;

        Collider[] hits = Physics.OverlapSphere(attackPoint.position, attackRadius, playerLayer);
        // Only the first overlapping collider on playerLayer takes damage, and only if it has a
        // PlayerHealth.
        if (hits.Length > 0)
            hits[0].GetComponent<PlayerHealth>()?.DecreaseHealth(damage);
    }

    // ---------------- FLIP ----------------
    void HandleFlip()
    {
        if (stageTwoTransforming)
            return;

        // The magnitude is rebuilt from baseScale every frame; a positive z scale faces a player
        // on the right.
        float mag = stageTwoStarted
            ? baseScale * stageTwoScaleMultiplier
            : baseScale;

        transform.localScale = new Vector3(
            mag,
            mag,
            player.position.x > transform.position.x ? mag : -mag
        );
    }

    // ---------------- 2.5D LOCK ----------------
    void LockZ()
    {
        Vector3 pos = transform.position;
        pos.z = fixedZ;
        transform.position = pos;
    }

    // ---------------- DEATH ----------------
    void HandleDeath()
    {
        if (deathHandled)
            return;

        deathHandled = true;

        // Turning off the agent and the collider stops movement and further hits while the death
        // animation plays.
        agent.enabled = false;
        capsuleCollider.enabled = false;

        animator.SetTrigger("Die");

        foreach (var g in gates)
            g.OpenGate();

        StartCoroutine(DisableAfterDeath());
    }

    IEnumerator DisableAfterDeath()
    {
        // Waits deathDisableDelay seconds, 2.5 by default, before deactivating, so the death
        // animation can play.
        yield return new WaitForSeconds(deathDisableDelay);
        gameObject.SetActive(false);
    }
}
