using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Xunit;

public class EnemyTests : Play
{
    EnemyHealth hp;
    Animator anim;
    GameObject eyes;
    Material mat;

    static Vector3 V(float x, float y = 0) => new Vector3(x, y, 0);
    static Transform T(float x, float y = 0) => Make("P", V(x, y)).transform;
    static void At(Hero p, float x, float y = 0) => p.go.transform.position = V(x, y);
    static float X(Component c) => c.transform.position.x;
    static void Near(float a, float b) => Assert.InRange(b, a - .3f, a + .3f);

    // An enemy as the scenes hold one: health bar and canvas, XP to reward, animated model, eyes, dissolving mesh, trigger body.
    GameObject Body(float x, float scale)
    {
        var go = Make("Enemy", V(x), layer: EnemyLayer);
        go.transform.localScale = new Vector3(scale, scale, scale);
        var c = Make("Canvas", V(x), go.transform);
        hp = go.AddComponent<EnemyHealth>();
        hp.healthSlider = c.AddComponent<Slider>();
        hp.healthCanvas = c.transform;
        hp.xP = Add<XP>(Make("XP", V(0)), p =>
        {
            p.xpUI = Make("XPUI", V(0));
            p.xpSlider = p.xpUI.AddComponent<Slider>();
            p.levelText = p.xpProgressText = p.xpUI.AddComponent<TextMeshProUGUI>();
            p.floatingXPText = Make("Float", V(0)).AddComponent<TextMeshProUGUI>();
        });
        anim = Make("Model", V(x), go.transform).AddComponent<Animator>();
        go.AddComponent<SkinnedMeshRenderer>().material = mat = new Material();
        eyes = Make("Eyes", V(x), go.transform);
        var col = go.AddComponent<CapsuleCollider>();
        col.isTrigger = true;
        col.radius = 2;
        return go;
    }

    static GameObject Ball()
    {
        var b = Make("Ball", V(0));
        b.AddComponent<BallDamage>().damage = 2;
        var c = b.AddComponent<BoxCollider>();
        c.isTrigger = true;
        c.size = new Vector3(.4f, .4f, .4f);
        b.SetActive(false);
        return b;
    }

    SpiderAI Spider(Hero p, float x, float a, float b)
    {
        var go = Body(x, .34f);
        go.AddComponent<UnityEngine.AI.NavMeshAgent>();
        var s = go.AddComponent<SpiderAI>();
        s.player = p.go.transform;
        s.eyes = eyes;
        s.skinnedMesh = s.GetComponent<SkinnedMeshRenderer>();
        s.attackPoint = s.transform;
        s.attackRadius = 1.2f;
        s.playerLayer = 1 << PlayerLayer;
        s.attackDamage = 2;
        s.touchDamage = 1;
        s.playerKnockback = p.go.GetComponent<PlayerDamageKnockback>();
        s.pointA = T(a);
        s.pointB = T(b);
        return s;
    }

    PlantMonster Plant(Hero p, float x)
    {
        var m = Body(x, .35f).AddComponent<PlantMonster>();
        m.player = p.go.transform;
        m.animator = anim;
        m.eyes = eyes;
        m.skinnedMesh = m.GetComponent<SkinnedMeshRenderer>();
        m.mouthPoint = T(x - .5f, 2);
        m.ballPrefab = Ball();
        m.touchDamage = 1;
        return m;
    }

    SpiderBoss Boss(Hero p)
    {
        var go = Body(10, .4f);
        var b = go.AddComponent<SpiderBoss>();
        b.player = p.go.transform;
        b.agent = go.AddComponent<UnityEngine.AI.NavMeshAgent>();
        b.animator = anim;
        b.gates = new[] { Gate(-5), Gate(15) };
        b.healthCanvasObject = hp.healthCanvas.gameObject;
        b.attackPoint = b.transform;
        b.attackRadius = 1.5f;
        b.playerLayer = 1 << PlayerLayer;
        b.stageOneDamage = 1;
        b.ballPrefab = Ball();
        b.mouthPoint = T(10, 6);
        return b;
    }

    static SmoothGateY Gate(float x) => Make("Gate", V(x, 5)).AddComponent<SmoothGateY>();
    static float Y(SmoothGateY g) => g.transform.position.y;

    [Fact]
    public void EnemyHealthTakesDamageFlipsItsCanvasAndRewardsXPOnceOnDeath()
    {
        Spider(Player(50), 0, -3, 3);
        Frames(5);
        Assert.Equal(-1, hp.healthCanvas.localScale.x);
        hp.TakeDamage(40);
        Seconds(1);
        Assert.Equal(.6, hp.healthSlider.value, .01);
        hp.TakeDamage(60);
        hp.TakeDamage(10);
        Assert.Equal(1, anim.TriggerCount("Die"));
        Assert.Equal(21, XP.Instance.currentXP);
    }

    [Fact]
    public void AKillInALaterSceneAddsToTheXPKeptFromTheFirst()
    {
        Body(0, 1);
        var kept = hp.xP;
        UnityEngine.SceneManagement.SceneManager.LoadScene(1);
        Body(0, 1);
        Frames(1);
        hp.TakeDamage(100);
        Assert.Equal((21, 21), (kept.currentXP, PlayerPrefs.GetInt("PLAYER_XP")));
    }

    [Fact]
    public void SpiderPatrolsBetweenItsPointsIgnoringAPlayerOutsideThem()
    {
        var s = Spider(Player(4), 0, -3, 3);
        Seconds(1.4f);
        Near(-3, X(s));
        Seconds(2.8f);
        Near(3, X(s));
        Seconds(1);
        Near(1, X(s));
    }

    [Fact]
    public void SpiderChasesAttacksAndHurtsThePlayerPushingHimAway()
    {
        var p = Player();
        var s = Spider(p, 3, 5, -5);
        Seconds(2.5f);
        Assert.InRange(X(s), 1.1f, 1.25f);
        Assert.Equal(1, anim.TriggerCount("Attack"));
        s.DealDamage();
        Seconds(.3f);
        Assert.Equal(4, p.health.currentHealth);
        Assert.InRange(X(p.health), -1f, -.6f);
        float x = X(s) - .6f;
        At(p, x);
        Seconds(.3f);
        Assert.Equal(3, p.health.currentHealth);
        Assert.True(X(p.health) < x - .6f);
    }

    [Fact]
    public void SpiderDissolvesAfterDeathAndIsDestroyed()
    {
        var s = Spider(Player(50), 0, -3, 3);
        Frames(1);
        hp.TakeDamage(100);
        Seconds(5.5f);
        Assert.False(eyes.activeSelf);
        Assert.InRange(mat.GetFloat("_DisolveSpeed"), .1f, .9f);
        Seconds(3.5f);
        Assert.True(!s);
    }

    [Fact]
    public void PlantThrowsABallThatHurtsAndPushesThePlayer()
    {
        var p = Player();
        var m = Plant(p, 3);
        Seconds(2.1f);
        Assert.Equal(1, anim.TriggerCount("Throw"));
        m.OnThrowStart();
        m.SpawnBall();
        Frames(1);
        m.ThrowBall();
        Seconds(1);
        Assert.Equal(4, p.health.currentHealth);
        Assert.True(X(p.health) < -.6f);
        Seconds(2.1f);
        Assert.Equal(1, anim.TriggerCount("Throw"));
        m.IdleAfterThrow();
        Seconds(2.1f);
        Assert.Equal(2, anim.TriggerCount("Throw"));
    }

    [Fact]
    public void PlantTouchHurtsOncePerCooldown()
    {
        var p = Player();
        Plant(p, 3);
        Seconds(1.1f);
        At(p, 3);
        Frames(1);
        At(p, 0);
        Frames(1);
        At(p, 3);
        Frames(1);
        Assert.Equal(5, p.health.currentHealth);
        At(p, 0);
        Seconds(1);
        At(p, 3);
        Frames(1);
        Assert.Equal(4, p.health.currentHealth);
    }

    [Fact]
    public void PlantDissolvesAfterDeath()
    {
        var m = Plant(Player(), 3);
        Frames(1);
        hp.TakeDamage(100);
        Frames(3);
        Assert.False(eyes.activeSelf);
        Assert.InRange(mat.GetFloat("_DisolveSpeed"), .01f, .9f);
        Seconds(1);
        Assert.True(!m);
    }

    [Fact]
    public void BossFightClosesTheGatesNearThePlayerAndDeathOpensThem()
    {
        var p = Player();
        var b = Boss(p);
        Frames(5);
        Assert.Equal(5, Y(b.gates[0]));
        Assert.False(hp.healthCanvas.gameObject.activeSelf);
        At(p, 7);
        Seconds(4);
        Assert.Equal(0, Y(b.gates[0]));
        Assert.Equal(0, Y(b.gates[1]));
        Assert.True(hp.healthCanvas.gameObject.activeSelf);
        b.DealDamage();
        Assert.Equal(5, p.health.currentHealth);
        hp.TakeDamage(100);
        Seconds(4);
        Assert.Equal(5, Y(b.gates[0]));
        Assert.Equal(5, Y(b.gates[1]));
        Assert.False(b.gameObject.activeSelf);
    }

    [Fact]
    public void BossGrowsAtHalfHealthThrowsBallsOnlyWhileThePlayerIsAboveAndKeepsItsDistance()
    {
        var p = Player();
        Ground(5, 8, 2);
        At(p, 7, 2.1f);
        var b = Boss(p);
        Frames(2);
        hp.TakeDamage(40);
        Frames(2);
        Assert.Equal(.4f, b.transform.localScale.x);
        hp.TakeDamage(10);
        Seconds(1.5f);
        Assert.Equal(.56, b.transform.localScale.x, .01);
        Seconds(4.1f);
        Assert.Equal(1, anim.TriggerCount("Throw"));
        b.SpawnBall();
        Frames(1);
        b.ThrowBall();
        Seconds(1);
        Assert.Equal(4, p.health.currentHealth);
        b.SpawnBall();
        var ball = Object.FindObjectOfType<BallDamage>();
        Frames(2);
        Assert.True(ball);
        At(p, 3);
        Frames(2);
        Assert.True(!ball);
        Seconds(4.1f);
        Assert.Equal(1, anim.TriggerCount("Throw"));
        At(p, X(b) - 2);
        Seconds(1);
        Assert.InRange(X(b) - X(p.health), 2.5f, 4f);
    }
}
