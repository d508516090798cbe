/*
 * A 2.5D NavMeshAgent enemy that patrols between pointA and pointB and chases the player. It
 * chases while the player is within detectRange and inside the X span of those points, and attacks
 * within attackRange. Z is pinned to fixedZ every frame, and facing comes from mirroring the Z
 * scale by horizontal velocity. DealDamage is a public attack hook, and body contact deals touch
 * damage on a cooldown. On death, movement and the collider stop at once; the dissolve starts five
 * seconds later and ends in Destroy.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.AI;

public class SpiderAI : MonoBehaviour
{
    [Header("References")]
    public Transform player;
    public NavMeshAgent agent;
    public Animator animator;
    public GameObject eyes;

    [Header("Ranges")]
    public float detectRange = 5f;
    public float attackRange = 1.2f;

    [Header("Movement")]
    public float patrolSpeed = 2f;
    public float chaseSpeed = 3.5f;

    [Header("Attack")]
    public Transform attackPoint;
    public float attackRadius = 0.6f;
    public float attackCooldown = 1.5f;
    public LayerMask playerLayer;

    [Header("Damage")]
    public int attackDamage = 20;
    public int touchDamage = 10;
    public float touchCooldown = 1f;

    [Header("Player Damage")]
    public PlayerDamageKnockback playerKnockback;

    [Header("Patrol Points")]
    public Transform pointA;
    public Transform pointB;

    [Header("2.5D Settings")]
    public float fixedZ = 0f;
    [Header("Visual")]
    public float baseScale = 0.34f;

    [Header("Dissolve Settings")]
    public float dissolveRate = 0.0125f;
    public float refreshRate = 0.025f;

    [Header("Dissolve References")]
    public SkinnedMeshRenderer skinnedMesh;

    private Material[] skinnedMaterials;
    private Coroutine dissolveCoroutine;

    Transform currentPatrolPoint;

    float attackTimer;
    float touchTimer;
    bool chasing;

    bool deathHandled;

    EnemyHealth enemyHealth;
    CapsuleCollider capsuleCollider;

    void Start()
    {
        if (!agent)
            agent = GetComponent<NavMeshAgent>();

        if (!animator)
            animator = GetComponentInChildren<Animator>();

        agent.updateRotation = false;
        // Rotation and up-axis updates are off, so the agent only moves the transform while
        // HandleFlip handles facing through scale.
        agent.updateUpAxis = false;

        enemyHealth = GetComponent<EnemyHealth>();
        capsuleCollider = GetComponent<CapsuleCollider>();

        if (skinnedMesh)
            skinnedMaterials = skinnedMesh.materials;

        currentPatrolPoint = pointA;
        GoToPatrolPoint();
    }

    void Update()
    {
        if (enemyHealth != null && enemyHealth.isDie)
        {
            HandleDeath();
            return;
        }

        touchTimer += Time.deltaTime;
        LockZ();

        float distanceToPlayer = Vector3.Distance(transform.position, player.position);

        // A chase starts only if the player is both in range and between the patrol points, but it
        // stops only when the player leaves detectRange. A player who steps outside the span while
        // still in range keeps being chased, and ClampToPatrol holds the spider at the edge.
        if (IsPlayerInsidePatrolArea() && distanceToPlayer <= detectRange)
        {
            chasing = true;
        }
        else if (distanceToPlayer > detectRange)
        {
            chasing = false;
        }

        if (chasing)
            ChasePlayer(distanceToPlayer);
        else
            Patrol();

        UpdateAnimator();
        HandleFlip();
    }

    // ---------------- ATTACK ----------------
    public void DealDamage()
    {
        Collider[] hits = Physics.OverlapSphere(
            attackPoint.position,
            attackRadius,
            playerLayer
        );

        // Only the first collider found is damaged, so one swing hits at most one target.
        if (hits.Length == 0)
            return;

        PlayerHealth ph = hits[0].GetComponent<PlayerHealth>();
        if (ph != null)
        {
            ph.DecreaseHealth(attackDamage);
            playerKnockback?.PlayerTakeDamage();
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (enemyHealth.isDie)
            return;

        if (!other.CompareTag("Player"))
            return;

        if (touchTimer < touchCooldown)
            return;

        touchTimer = 0f;

        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph != null)
        {
            ph.DecreaseHealth(touchDamage);
            playerKnockback?.PlayerTakeDamage();
        }
    }

    // ---------------- DEATH ----------------
    void HandleDeath()
    {
        if (deathHandled)
            return;

        deathHandled = true;

        agent.ResetPath();
        agent.velocity = Vector3.zero;
        agent.enabled = false;
        if (capsuleCollider)
            capsuleCollider.enabled = false;

        // Update keeps calling HandleDeath during the five-second wait, and deathHandled makes
        // those calls do nothing.
        Invoke(nameof(StartDissolve), 5f);
    }

    void StartDissolve()
    {
        if (eyes)
            eyes.SetActive(false);

        // The null check stops a second StartDissolve call from running two dissolves at once.
        if (dissolveCoroutine == null)
            dissolveCoroutine = StartCoroutine(DissolveCo());
    }

    IEnumerator DissolveCo()
    {
        float counter = 0f;

        while (counter < 1f)
        {
            // With the defaults (0.0125 every 0.025 s), about 80 steps reach 1, which is roughly
            // two seconds of dissolve.
            counter += dissolveRate;

            for (int i = 0; i < skinnedMaterials.Length; i++)
                skinnedMaterials[i].SetFloat("_DisolveSpeed", counter);

            yield return new WaitForSeconds(refreshRate);
        }

        Destroy(gameObject);
    }

    // ---------------- PATROL / CHASE ----------------
    void Patrol()
    {
        agent.speed = patrolSpeed;

        // pathPending is checked so a freshly set destination whose remainingDistance is not yet
        // computed is not treated as reached, which would flip the target again at once.
        if (!agent.pathPending && agent.remainingDistance < 0.2f)
        {
            currentPatrolPoint =
                currentPatrolPoint == pointA ? pointB : pointA;
            GoToPatrolPoint();
        }
    }

    void GoToPatrolPoint()
    {
        Vector3 dest = currentPatrolPoint.position;
        // Patrol points are flattened onto the fixedZ plane so the agent never paths off the 2.5D
        // line.
        dest.z = fixedZ;
        agent.SetDestination(dest);
    }

    void ChasePlayer(float distance)
    {
        agent.speed = chaseSpeed;

        if (distance > attackRange)
        {
            // The chase target keeps the spider's own height and follows only the player's X,
            // clamped to the patrol span.
            Vector3 target = new Vector3(
                player.position.x,
                transform.position.y,
                fixedZ
            );

            agent.SetDestination(ClampToPatrol(target));
        }
        else
        {
            // Inside attackRange the spider stops and the cooldown accumulates. attackTimer is not
            // reset when leaving range, so an attack can trigger as soon as the spider comes back
            // in.
            agent.ResetPath();
            TryAttack();
        }
    }

    void TryAttack()
    {
        attackTimer += Time.deltaTime;

        if (attackTimer >= attackCooldown)
        {
            attackTimer = 0f;
            animator.SetTrigger("Attack");
        }
    }

    // ---------------- HELPERS ----------------
    bool IsPlayerInsidePatrolArea()
    {
        float min = Mathf.Min(pointA.position.x, pointB.position.x);
        float max = Mathf.Max(pointA.position.x, pointB.position.x);
        return player.position.x >= min && player.position.x <= max;
    }

    Vector3 ClampToPatrol(Vector3 p)
    {
        float min = Mathf.Min(pointA.position.x, pointB.position.x);
        float max = Mathf.Max(pointA.position.x, pointB.position.x);
        p.x = Mathf.Clamp(p.x, min, max);
        p.z = fixedZ;
        return p;
    }

    void UpdateAnimator()
    {
        animator.SetFloat(
            "Speed",
            agent.velocity.magnitude,
            0.1f,
            Time.deltaTime
        );
    }

    void HandleFlip()
    {
        // The ±0.05 dead zone keeps the current facing while the spider is nearly still, so small
        // velocity changes do not flip it.
        if (agent.velocity.x > 0.05f)
        {
            transform.localScale = new Vector3(baseScale, baseScale, baseScale);
            enemyHealth.FlipCanvas(1);
        }
        else if (agent.velocity.x < -0.05f)
        {
            transform.localScale = new Vector3(baseScale, baseScale, -baseScale);
            enemyHealth.FlipCanvas(-1);
        }
    }

    void LockZ()
    {
        Vector3 pos = transform.position;
        pos.z = fixedZ;
        transform.position = pos;
    }
}
