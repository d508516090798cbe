/*
 * Player tests build the player rig from Play, drive it with keys, mobile calls or direct method
 * calls, play frames and check position, animator parameters and triggers, audio, heart UI and
 * values saved in PlayerPrefs. Upgrades and Xp build the upgrade panel and the XP component, with
 * Xp wired to that panel so level-ups can open it. Tests that loop over upgrade levels write each
 * level to PlayerPrefs and play a frame before measuring its effect.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : Play
{
    static Vector3 At(Hero h) => h.go.transform.position;
    static T UI<T>() where T : Component => Make("UI", Vector3.zero).AddComponent<T>();
    /// <summary>
    /// Joins the sprite names of the heart children in their order, giving for example
    /// "full,half,empty".
    /// </summary>
    static string Hearts(Hero h) => string.Join(",", h.health.heartsParent.Cast<Transform>().Select(t => t.GetComponent<Image>().sprite.name));

    /// <summary>
    /// The enemy stands at y 0.5 on EnemyLayer with a unit box, so the sword's mask 1 &lt;&lt; 9
    /// can find it.
    /// </summary>
    static EnemyHealth Enemy(float x)
    {
        var e = Make("Spider", new Vector3(x, 0.5f, 0), layer: EnemyLayer);
        e.AddComponent<BoxCollider>();
        e.AddComponent<Animator>();
        return e.AddComponent<EnemyHealth>();
    }

    static UpgradeManager Upgrades()
    {
        var m = UI<UpgradeManager>();
        m.upgradeUI = Make("Panel", Vector3.zero);
        m.swordButton = UI<Button>();
        m.heartButton = UI<Button>();
        m.swordText = UI<TextMeshProUGUI>();
        m.heartText = UI<TextMeshProUGUI>();
        // One frame lets the manager's Start run before the test uses it.
        Frames(1);
        return m;
    }

    static XP Xp(UpgradeManager m) => Add<XP>(Make("XP", Vector3.zero), x =>
    {
        x.xpUI = Make("XPUI", Vector3.zero);
        x.xpSlider = UI<Slider>();
        x.levelText = UI<TextMeshProUGUI>();
        x.xpProgressText = UI<TextMeshProUGUI>();
        x.floatingXPText = UI<TextMeshProUGUI>();
        x.upgradeManager = m;
    });

    [Fact]
    public void KeysWalkWithSoundCrouchJumpAndKeepZ()
    {
        var h = Player();
        Input.Press(KeyCode.D);
        Frames(25);
        // 25 frames of 0.02 s make half a second, so the range expects about 3 units per second.
        Assert.InRange(At(h).x, 1.4f, 1.6f);
        Assert.True(h.audio.isPlaying);
        Input.Release(KeyCode.D);
        Input.Press(KeyCode.A);
        Frames(1);
        Assert.Equal(-1f, h.go.transform.localScale.z);
        Input.Release(KeyCode.A);
        Frames(1);
        Assert.False(h.audio.isPlaying);
        Tap(KeyCode.LeftControl);
        Assert.True(h.animator.GetBool("Crouching"));
        Assert.Equal(0.72f, h.go.GetComponent<CharacterController>().height);
        // The player is pushed one unit off the z = 0 plane; after the jump the test expects z
        // back at 0 and the crouch ended.
        h.go.transform.position += new Vector3(0, 0, 1);
        Tap(KeyCode.Space);
        Frames(5);
        Assert.True(At(h).y > 0.5f);
        Assert.Equal(0f, At(h).z);
        Assert.False(h.animator.GetBool("Crouching"));
    }

    [Fact]
    public void MobileButtonsMoveJumpCrouchAndAttackWhileKeysAreIgnored()
    {
        var h = Player(mobile: true);
        Frames(1);
        h.controller.MoveRight(true);
        // A is held against the mobile move to the right, yet x still passes 0.5, so in mobile
        // mode the keys have no effect.
        Input.Press(KeyCode.A);
        Frames(10);
        Assert.True(At(h).x > 0.5f);
        h.controller.MoveRight(false);
        h.controller.ToggleCrouchMobile();
        Assert.True(h.animator.GetBool("Crouching"));
        h.controller.MobileJump();
        Frames(5);
        Assert.True(At(h).y > 0.5f);
        Seconds(1);
        h.controller.MobileJump();
        Seconds(2);
        Assert.True(At(h).y < 0.1f);
        h.sword.SwordDraw_Event();
        // In mobile mode a mouse click does not attack; only the attack button does.
        Tap(KeyCode.Mouse0);
        Assert.Equal(0, h.animator.TriggerCount("Attack"));
        h.combat.SwordAttackButton();
        Assert.Equal(1, h.animator.TriggerCount("Attack"));
    }

    [Fact]
    public void OnlyTwoJumpsFromTheGroundThenLandingLocksMovement()
    {
        var h = Player();
        Frames(1);
        Tap(KeyCode.Space);
        // Two taps give one double jump, and a third tap in the air adds none.
        Tap(KeyCode.Space);
        Assert.Equal(1, h.animator.TriggerCount("DoubleJump"));
        Tap(KeyCode.Space);
        Assert.Equal(1, h.animator.TriggerCount("DoubleJump"));
        // After the fall the landing lock holds: D held for 10 frames moves nothing, and movement
        // returns 1.5 s later.
        Seconds(1.5f);
        Assert.True(h.animator.GetBool("LandingLock"));
        Input.Press(KeyCode.D);
        Frames(10);
        Assert.Equal(0f, At(h).x);
        Seconds(1.5f);
        Assert.True(At(h).x > 0.5f);
    }

    [Fact]
    public void RKeyAsksTheClipsAndTheirEventsDrawAndSheathTheSword()
    {
        var h = Player();
        // R only fires the animator trigger; the hip and hand swords change only when the clip
        // event methods are called.
        Tap(KeyCode.R);
        Assert.Equal(1, h.animator.TriggerCount("SwordDrawn"));
        h.sword.SwordDraw_Event();
        Assert.True(h.sword.swordInHand.activeSelf);
        Assert.False(h.sword.swordOnHip.activeSelf);
        Tap(KeyCode.R);
        Assert.Equal(1, h.animator.TriggerCount("SwordPut"));
        h.sword.SwordPut_Event();
        Assert.False(h.sword.swordInHand.activeSelf);
        Assert.True(h.sword.swordOnHip.activeSelf);
    }

    [Fact]
    public void ClickAttacksWithClipSoundPushAndShakeAndTheBladeHurtsEnemiesInReach()
    {
        var h = Player();
        EnemyHealth near = Enemy(1.2f), far = Enemy(3f);
        Frames(1);
        h.sword.SwordDraw_Event();
        // One click swaps in the first attack's override controller, fires Attack, plays its sound
        // once and sets the noise gain to 1, which reads 1.2 ten frames later.
        Tap(KeyCode.Mouse0);
        var a = h.combat.combo.attacks[0];
        Assert.Same(a.animatorOV, h.animator.runtimeAnimatorController);
        Assert.Equal(1, h.animator.TriggerCount("Attack"));
        Assert.Equal(new[] { a.attackSFX }, h.audio.oneShots);
        Assert.Equal(1f, h.noise.AmplitudeGain);
        Frames(10);
        Assert.Equal(1.2f, h.noise.AmplitudeGain);
        Assert.InRange(At(h).x, 0.1f, 0.2f);
        h.go.GetComponent<SwordDamage>().ApplyDamage();
        // The enemy at 1.2 loses 15 of its 100 health; the one at 3 is out of reach.
        Assert.Equal(85f, near.currentHealth);
        Assert.Equal(100f, far.currentHealth);
    }

    [Fact]
    public void NoAttackSheathedComboRestartsAfterPauseAndHeavyAttackLocks()
    {
        var h = Player();
        var a = h.combat.combo.attacks;
        Tap(KeyCode.Mouse0);
        Assert.Equal(0, h.animator.TriggerCount("Attack"));
        h.sword.SwordDraw_Event();
        Tap(KeyCode.Mouse0);
        // After a 1.1 s pause the combo starts again from the first attack.
        Seconds(1.1f);
        Tap(KeyCode.Mouse0);
        Assert.Same(a[0].animatorOV, h.animator.runtimeAnimatorController);
        Tap(KeyCode.Mouse0);
        Assert.Same(a[1].animatorOV, h.animator.runtimeAnimatorController);
        // The click straight after the heavy second attack is ignored, so the count stays at 3; a
        // click 0.7 s later goes through.
        Tap(KeyCode.Mouse0);
        Assert.Equal(3, h.animator.TriggerCount("Attack"));
        Seconds(0.7f);
        Tap(KeyCode.Mouse0);
        Assert.Equal(4, h.animator.TriggerCount("Attack"));
    }

    [Fact]
    public void SwordDamageRisesWithEachUpgradeLevel()
    {
        var h = Player();
        var e = Enemy(1.2f);
        // Select is lazy: each level's write, frame and hit run only when ToArray enumerates them,
        // in order 0, 1, 2, on the same enemy. The damage is the drop in health.
        var hits = new[] { 0, 1, 2 }.Select(level =>
        {
            PlayerPrefs.SetInt("SwordDamage", level);
            Frames(1);
            float before = e.currentHealth;
            h.go.GetComponent<SwordDamage>().ApplyDamage();
            return before - e.currentHealth;
        });
        Assert.Equal(new[] { 15f, 20f, 30f }, hits.ToArray());
    }

    [Fact]
    public void HeartsShowDamageAndHealingAndLavaEndsTheGameInSlowMotion()
    {
        var h = Player();
        Frames(1);
        Assert.Equal("full,full,full", Hearts(h));
        // Three points of damage show as full, half and empty, which fits two points per heart.
        // Healing 9 only refills the hearts to full.
        h.health.DecreaseHealth(3);
        Assert.Equal("full,half,empty", Hearts(h));
        h.health.IncreaseHealth(9);
        Assert.Equal("full,full,full", Hearts(h));
        // A lava trigger placed on the player empties every heart within one frame, fires Death
        // and disables the controller.
        var lava = Make("Lava", At(h));
        lava.AddComponent<BoxCollider>().isTrigger = true;
        lava.AddComponent<Lava>();
        Frames(1);
        Assert.Equal("empty,empty,empty", Hearts(h));
        Assert.Equal(1, h.animator.TriggerCount("Death"));
        Assert.False(h.controller.enabled);
        // The time scale stays at 0.3 at 2.9 s. By 3.1 s time has stopped and the game-over UI is
        // shown, and ResetTimeToNormal restores 1.
        Seconds(2.9f);
        Assert.Equal(0.3f, Time.timeScale);
        Assert.False(h.health.gameOverUI.activeSelf);
        Seconds(0.2f);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(h.health.gameOverUI.activeSelf);
        h.health.ResetTimeToNormal();
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HeartCountFollowsTheHeartUpgradeLevelUpToTwo()
    {
        var h = Player();
        // Heart levels 0 to 3 give 3, 4, 5 and 5 hearts, so levels above two add none.
        var counts = new[] { 0, 1, 2, 3 }.Select(level =>
        {
            PlayerPrefs.SetInt("Hearth", level);
            Frames(1);
            return h.health.heartsParent.Cast<Transform>().Count();
        });
        Assert.Equal(new[] { 3, 4, 5, 5 }, counts.ToArray());
        Assert.Equal("full,full,full,full,full", Hearts(h));
    }

    [Fact]
    public void PickupAddsXpAndLevelsUpThenXpIsTakenResetAndSaved()
    {
        var um = Upgrades();
        var xp = Xp(um);
        var h = Player();
        // The orb at x 1.5 lies in the walk path, so 25 frames of D carry the player into its
        // trigger, which removes it.
        var orb = Make("Orb", new Vector3(1.5f, 0.5f, 0));
        orb.AddComponent<BoxCollider>().isTrigger = true;
        orb.AddComponent<EXP_collect>();
        Input.Press(KeyCode.D);
        Frames(25);
        Assert.False(orb);
        // 61 fits a start of 11, the value ResetProgress saves below, plus the 50 shown in the
        // floating text.
        Assert.Equal(61, xp.currentXP);
        Assert.True(xp.xpUI.activeSelf);
        Assert.Equal("+50 XP", xp.floatingXPText.text);
        xp.AddXP(60);
        Assert.Equal("LEVEL 2", xp.levelText.text);
        Assert.True(um.upgradeUI.activeSelf);
        // Taking more XP than is held stops at 0 and keeps level 2, and both values are saved.
        xp.MinusXP(500);
        Assert.Equal(0, xp.currentXP);
        Assert.Equal((0, 2), (PlayerPrefs.GetInt("PLAYER_XP"), PlayerPrefs.GetInt("PLAYER_LEVEL")));
        xp.ResetProgress();
        Assert.Equal((11, 1), (PlayerPrefs.GetInt("PLAYER_XP"), PlayerPrefs.GetInt("PLAYER_LEVEL")));
    }

    [Fact]
    public void LevelUpsOpenTheUpgradePanelOnlyUpToLevelFive()
    {
        var um = Upgrades();
        var xp = Xp(um);
        Assert.Equal((1660, 2410), (xp.GetRequiredXP(7), xp.GetRequiredXP(8)));
        // 900 XP from the start reaches level 5 and opens the panel. After it is closed, 200 more
        // reach level 6 without reopening it.
        xp.AddXP(900);
        Assert.Equal(5, xp.currentLevel);
        Assert.True(um.upgradeUI.activeSelf);
        um.CloseUpgradeUI();
        xp.AddXP(200);
        Assert.Equal(6, xp.currentLevel);
        Assert.False(um.upgradeUI.activeSelf);
    }

    [Fact]
    public void UpgradePanelPausesAndItsButtonsUpgradeUpToMaxLevel()
    {
        var um = Upgrades();
        Assert.False(um.upgradeUI.activeSelf);
        // Each round opens the panel, which stops time, and then clicks the sword upgrade. After
        // three rounds the level sits at its maximum of 2, the panel is shut and time runs at 1.
        for (int i = 0; i < 3; i++)
        {
            um.OpenUpgradeUI();
            Assert.Equal(0f, Time.timeScale);
            um.swordButton.onClick.Invoke();
        }
        Assert.Equal(2, PlayerPrefs.GetInt("SwordDamage"));
        Assert.False(um.upgradeUI.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        um.OpenUpgradeUI();
        // At the maximum the text reads 2/2 and the sword button is disabled, while the heart
        // upgrade still applies.
        Assert.Equal("Sword Upgrade: 2/2", um.swordText.text);
        Assert.False(um.swordButton.interactable);
        um.heartButton.onClick.Invoke();
        Assert.Equal(1, PlayerPrefs.GetInt("Hearth"));
    }
}
