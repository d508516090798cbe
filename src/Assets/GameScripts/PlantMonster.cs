/*
 * A stationary enemy that faces the player and fires the Throw trigger once the player has stayed
 * within detectRange for throwDelay seconds. The public hooks run the throw in order. OnThrowStart
 * freezes flipping and the countdown, SpawnBall holds a ball at the mouth, and ThrowBall releases
 * it at the player; the lock lifts after ballsPerCycle throws or on IdleAfterThrow. Outside
 * throws, touching the player deals damage limited by a cooldown. Once EnemyHealth reports death,
 * the plant dissolves its materials and destroys itself.
 */
using UnityEngine;
using System.Collections;

public class PlantMonster : MonoBehaviour
{
    [Header("References")]
    public Transform player;
    public Animator animator;
    public EnemyHealth enemyHealth;
    public GameObject eyes;

    [Header("Throw Settings")]
    public Transform mouthPoint;
    public GameObject ballPrefab;

    public float detectRange = 6f;
    public float throwDelay = 2f;
    public int ballsPerCycle = 3;

    [Header("Touch Damage")]
    public int touchDamage = 10;
    public float touchCooldown = 1f;

    [Header("Flip")]
    public float baseScale = 0.35f;
    int currentFacing = 1;

    [Header("Dissolve")]
    public SkinnedMeshRenderer skinnedMesh;
    public float dissolveRate = 0.03f;
    public float refreshRate = 0.02f;

    Material[] materials;
    GameObject currentBall;

    float throwTimer;
    float touchTimer;
    int ballsThrown;

    bool isDead;
    bool isThrowing;
    bool lockAnimator;

    void Start()
    {
        if (!enemyHealth)
            enemyHealth = GetComponent<EnemyHealth>();

        // Renderer.materials returns per-renderer instances, so the dissolve values set later
        // change only this plant.
        if (skinnedMesh)
            materials = skinnedMesh.materials;
    }

    void Update()
    {
        if (enemyHealth && enemyHealth.isDie)
        {
            HandleDeath();
            return;
        }

        // The touch timer keeps running during throws. Contact right after a cycle can therefore
        // hit at once if touchCooldown has already passed.
        touchTimer += Time.deltaTime;

        if (!isThrowing)
            HandleFlip();

        if (lockAnimator)
            return;

        float dist = Vector3.Distance(transform.position, player.position);

        if (dist <= detectRange && !isThrowing)
        {
            throwTimer += Time.deltaTime;
            if (throwTimer >= throwDelay)
            {
                throwTimer = 0f;
                animator.SetTrigger("Throw");
            }
        }
        else
        {
            // Leaving range or being mid-throw resets the countdown, so the player must stay in
            // range a full throwDelay again.
            throwTimer = 0f;
        }
    }

    void HandleFlip()
    {
        if (player.position.x > transform.position.x)
        {
            transform.localScale = new Vector3(baseScale, baseScale, baseScale);
            enemyHealth.FlipCanvas(1);
            currentFacing = 1; // right
        }
        else
        {
            // Mirroring uses a negative Z scale, and FlipCanvas(-1) sets the health canvas X scale
            // to -1 to match.
            transform.localScale = new Vector3(baseScale, baseScale, -baseScale);
            enemyHealth.FlipCanvas(-1);

            currentFacing = -1; // left
        }
    }

    // ===== Called by Animation Events =====

    public void OnThrowStart()
    {
        isThrowing = true;
        lockAnimator = true;
    }

    public void SpawnBall()
    {
        if (!ballPrefab || !mouthPoint)
            return;

        currentBall = Instantiate(
            ballPrefab,
            mouthPoint.position,
            Quaternion.identity
        );

        // Parenting the ball to the mouth makes it follow the mouth until ThrowBall detaches it.
        currentBall.transform.SetParent(mouthPoint);
        currentBall.GetComponent<BallDamage>().Init(player);
    }

    public void ThrowBall()
    {
        if (!currentBall)
            return;

        currentBall.transform.SetParent(null);
        currentBall.GetComponent<BallDamage>().ThrowTowards(player.position);

        ballsThrown++;

        if (ballsThrown >= ballsPerCycle)
        {
            StartCoroutine(EndThrowCycle());
        }
    }

    public void IdleAfterThrow()
    {
        StartCoroutine(EndThrowCycle());
    }

    IEnumerator EndThrowCycle()
    {
        yield return null;

        ballsThrown = 0;
        isThrowing = false;
        lockAnimator = false;
    }

    // ===== Touch Damage =====

    void OnTriggerEnter(Collider other)
    {
        if (isDead)
            return;
        if (isThrowing)
            return;
        if (!other.CompareTag("Player"))
            return;
        if (touchTimer < touchCooldown)
            return;

        touchTimer = 0f;

        PlayerHealth ph = other.GetComponent<PlayerHealth>();
        if (ph)
            ph.DecreaseHealth(touchDamage);
    }

    // ===== Death =====

    void HandleDeath()
    {
        if (isDead)
            return;

        isDead = true;

        animator.enabled = false;
        if (eyes)
            eyes.SetActive(false);

        StartCoroutine(Dissolve());
    }

    IEnumerator Dissolve()
    {
        float counter = 0f;

        while (counter < 1f)
        {
            // With the defaults (0.03 per step, every 0.02 s), the value passes 1 after 34 steps.
            // That is roughly 0.7 s before the object is destroyed.
            counter += dissolveRate;

            foreach (Material m in materials)
                m.SetFloat("_DisolveSpeed", counter);

            yield return new WaitForSeconds(refreshRate);
        }

        Destroy(gameObject);
    }
}
