// The start: does the engine's part for one level. It builds the level in code, as its scene would hold it,
// plays frames with scripted input, and calls the animation events that the clips would call.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

static class Program
{
    /// <summary>
    /// Layer indices for the objects; each mask handed to a script is 1 &lt;&lt; layer, so
    /// GroundLayer 8 becomes 256 and PlayerLayer 3 becomes 8.
    /// </summary>
    const int PlayerLayer = 3, GroundLayer = 8, EnemyLayer = 9, ChestLayer = 10;
    const float Frame = 0.02f;

    static GameObject player;
    static Gate gate;
    static ChestTreasure chest;
    static EnemyHealth spider;
    static PlayerHealth health;
    /// <summary>
    /// Holds the last printed value for each report line, so Report can list only what changed
    /// since the previous step.
    /// </summary>
    static readonly Dictionary<string, string> shown = new Dictionary<string, string>();

    static void Main()
    {
        BuildLevel();
        // Runs five frames so the values in the first report are those after the scripts' first
        // updates.
        Play(0.1f);
        Report("Level built");

        // The key's trigger box sits at x 3 and is 0.5 wide, so stopping at 3.2 means the player
        // has walked into it.
        WalkTo(3.2f);
        Report("Walked right onto the key");

        // Stops at 5.5, short of the gate object at x 6; the three seconds after E let any
        // movement of the door show in the gate height.
        WalkTo(5.5f);
        Tap(KeyCode.E);
        Play(3f);
        Report("Pressed E at the gate");

        // The chest's box spans x 9.5 to 10.5, so at 8.8 the player stands just before it, facing
        // it along the ray from RayOrigin.
        WalkTo(8.8f);
        Report("Looking at the chest");
        Tap(KeyCode.E);
        Play(1f);
        Report("Pressed E at the chest");

        Tap(KeyCode.R);
        // Comes one frame after the R tap; PlayerCombat ignores clicks until Sword_Drawn reports
        // the sword drawn.
        player.GetComponent<Sword_Drawn>().SwordDraw_Event();
        Report("Pressed R: the sword is drawn");

        WalkTo(14.2f);
        // At 14.2 the player is inside the spider's patrol from 14 to 20; this waits frame by
        // frame until the spider is within 1.3 units, giving up after 10 seconds (500 frames).
        for (float t = 0; t < 10f && Vector3.Distance(spider.transform.position, player.transform.position) > 1.3f; t += Frame)
            Play(Frame);
        Report("The spider comes to fight");

        // Each pass takes 0.72 s, under PlayerCombat's comboResetTime of 1, so clicks step through
        // Slash and HeavySlash instead of restarting; ApplyDamage runs on every pass, whether or
        // not the click started an attack.
        while (!spider.isDie)
        {
            Tap(KeyCode.Mouse0);
            player.GetComponent<SwordDamage>().ApplyDamage();
            Play(0.7f);
            Report("Clicked: the sword hits");
        }

        // The lava box spans x 25 to 29, so walking toward 30 crosses it, and the 3.5 s after
        // leave time for its effect to reach the report.
        WalkTo(30f);
        Play(3.5f);
        Report("Walked on into the lava");
    }

    // ---------------- THE LEVEL ----------------
    static GameObject Make(string name, float x, float y, Transform parent = null, int layer = 0)
    {
        // Sets the layer at creation, parents the object (a null parent keeps it at the root),
        // then places it in world space at z 0.
        var go = new GameObject(name) { layer = layer };
        go.transform.SetParent(parent);
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    static BoxCollider Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 1);
        box.isTrigger = trigger;
        return box;
    }

    static TMP_Text Text(string name) => Make(name, 0, 0).AddComponent<TextMeshProUGUI>();

    static void BuildLevel()
    {
        // Centered at x 20 and y -0.5, 60 wide and 1 high, so the floor runs from x -10 to 50 with
        // its top at y 0.
        Box(Make("Ground", 20, -0.5f, null, GroundLayer), 60, 1, false);

        var mobileUI = Make("MobileUI", 0, 0);
        var mobile = mobileUI.AddComponent<MobileControlManager>();
        mobile.swordButton = Make("SwordButton", 0, 0, mobileUI.transform);
        mobile.handButton = Make("HandButton", 0, 0, mobileUI.transform);
        mobile.handButton.AddComponent<Button>();
        // Starts hidden, so the first SwordHandChange shows the hand button and hides the sword
        // button.
        mobile.handButton.SetActive(false);

        // The player, with its scripts as the Inspector sets them
        player = Make("Player", 0, 0, null, PlayerLayer);
        player.tag = "Player";
        // Kept inactive while components are added: AddComponent calls Awake only on an object
        // active in the hierarchy, so the scripts' Awake is left for SetActive(true) below, after
        // their fields are set.
        player.SetActive(false);
        Transform p = player.transform;
        var controller = player.AddComponent<CharacterController>();
        // Center 0.51 with height 0.98 puts the capsule from y 0.02 to 1.0, just above the feet at
        // the object's origin.
        controller.center = new Vector3(0, 0.51f, 0);
        controller.height = 0.98f;
        controller.radius = 0.25f;
        var animator = Make("Model", 0, 0, p).AddComponent<Animator>();
        var audio = player.AddComponent<AudioSource>();

        var move = player.AddComponent<PlayerController2_5D>();
        move.groundCheck = Make("GroundCheck", 0, 0, p).transform;
        move.groundMask = 1 << GroundLayer;
        move.MobileControlManager = mobile;
        move.audioSource = audio;

        var sword = player.AddComponent<Sword_Drawn>();
        sword.animator = animator;
        sword.swordOnHip = Make("SwordOnHip", 0, 0.5f, p);
        sword.swordInHand = Make("SwordInHand", 0.3f, 0.5f, p);
        sword.MobileControlManager = mobile;
        move.sword_Drawn = sword;

        var effects = player.AddComponent<PlayerSwordEffects>();
        effects.virtualCamera = Make("VirtualCamera", 0, 2);
        effects.virtualCamera.AddComponent<Unity.Cinemachine.CinemachineBasicMultiChannelPerlin>();
        effects.attackNoiseProfile = ScriptableObject.CreateInstance<Unity.Cinemachine.NoiseSettings>();

        var combo = ScriptableObject.CreateInstance<ComboSO>();
        combo.comboName = "Basic";
        // Two attacks in this order; PlayerCombat steps its index 0, 1, 0 and so on through them,
        // and only HeavySlash is heavy.
        foreach (string name in new[] { "Slash", "HeavySlash" })
        {
            var attack = ScriptableObject.CreateInstance<AttackSO>();
            attack.animatorOV = new AnimatorOverrideController { name = name };
            attack.attackSFX = new AudioClip { name = name + "SFX" };
            attack.isHeavyAttack = name == "HeavySlash";
            combo.attacks.Add(attack);
        }
        var combat = player.AddComponent<PlayerCombat>();
        combat.combo = combo;
        combat.animator = animator;
        combat.sword_Drawn = sword;
        combat.swordEffects = effects;
        combat.audioSource = audio;
        combat.MobileControlManager = mobile;

        var swordDamage = player.AddComponent<SwordDamage>();
        // The cast point sits 0.8 ahead of the player at mid-height, and the mask selects layer 9,
        // the spider's.
        swordDamage.castPoint = Make("CastPoint", 0.8f, 0.5f, p).transform;
        swordDamage.enemyLayer = 1 << EnemyLayer;

        health = player.AddComponent<PlayerHealth>();
        health.heartsParent = Make("Hearts", 0, 0).transform;
        health.heartPrefab = new GameObject("Heart");
        health.heartPrefab.AddComponent<Image>();
        health.heartPrefab.SetActive(false);
        health.fullHeart = new Sprite { name = "full" };
        health.halfHeart = new Sprite { name = "half" };
        health.emptyHeart = new Sprite { name = "empty" };
        health.gameOverUI = Make("GameOverUI", 0, 0);
        health.playerAnimator = animator;
        health.PlayerController2_5D = move;
        health.PlayerCombat = combat;
        health.Sword_Drawn = sword;

        // Its RequireComponent finds the CharacterController already present, so no second one is
        // added.
        player.AddComponent<PlayerDamageKnockback>();
        var keys = player.AddComponent<KeyInventory>();
        keys.keyUI = Make("KeyUI", 0, 0);
        keys.keyText = keys.keyUI.AddComponent<TextMeshProUGUI>();

        var chestRay = player.AddComponent<PlayerChestRay>();
        chestRay.rayOrigin = Make("RayOrigin", 0, 0.5f, p).transform;
        // Yaw 90 turns the origin's forward from +z to +x, toward the chest further right.
        chestRay.rayOrigin.rotation = Quaternion.Euler(0, 90, 0);
        chestRay.chestLayer = 1 << ChestLayer;
        player.SetActive(true);

        // XP with the upgrade panel
        var upgrades = Make("UpgradeManager", 0, 0).AddComponent<UpgradeManager>();
        upgrades.upgradeUI = Make("UpgradeUI", 0, 0);
        upgrades.swordButton = Make("SwordUpgrade", 0, 0).AddComponent<Button>();
        upgrades.heartButton = Make("HeartUpgrade", 0, 0).AddComponent<Button>();
        upgrades.swordText = Text("SwordText");
        upgrades.heartText = Text("HeartText");
        var xpObject = Make("XP", 0, 0);
        // Inactive during setup for the same reason as the player, so XP awakes with its UI and
        // upgrade manager already assigned.
        xpObject.SetActive(false);
        var xp = xpObject.AddComponent<XP>();
        xp.xpUI = Make("XPUI", 0, 0);
        xp.xpSlider = xp.xpUI.AddComponent<Slider>();
        xp.levelText = Text("LevelText");
        xp.xpProgressText = Text("XPProgressText");
        xp.floatingXPText = Text("FloatingXPText");
        xp.upgradeManager = upgrades;
        xpObject.SetActive(true);

        // A key, and a gate that needs it
        var key = Make("Key", 3, 0.5f);
        Box(key, 0.5f, 0.5f, true);
        key.AddComponent<Key>();

        gate = Make("Gate", 6, 0).AddComponent<Gate>();
        gate.gate = Make("GateDoor", 6.5f, 0, gate.transform).transform;
        gate.openY = 3f;
        gate.detectOrigin = gate.transform;
        gate.playerLayer = 1 << PlayerLayer;
        gate.interactText = Make("InteractText", 6, 2);
        gate.needKeyText = Make("NeedKeyText", 6, 2);
        gate.lockObject = Make("Lock", 6.5f, 1, gate.transform);

        // A chest with a treasure
        var chestObject = Make("Chest", 10, 0.5f, null, ChestLayer);
        Box(chestObject, 1, 1, false);
        chest = chestObject.AddComponent<ChestTreasure>();
        chest.chestID = 1;
        chest.chestTop = Make("ChestTop", 10, 1, chestObject.transform).transform;
        chest.treasureSpawnPoint = Make("TreasureSpawn", 10.6f, 0.3f, chestObject.transform).transform;
        chest.textE = Make("TextE", 10, 2);
        // A template only: it is built inactive, and since FindObjectOfType skips inactive
        // objects, Report shows no treasure until an active copy exists.
        var treasure = new GameObject("Treasure") { layer = 0 };
        Box(treasure, 0.3f, 0.3f, true);
        treasure.AddComponent<EXP_collect>();
        treasure.SetActive(false);
        chest.treasurePrefabs = new[] { treasure };

        // A spider patrolling between two points
        var spiderObject = Make("Spider", 17, 0, null, EnemyLayer);
        spiderObject.transform.localScale = new Vector3(0.34f, 0.34f, 0.34f);
        var capsule = spiderObject.AddComponent<CapsuleCollider>();
        capsule.center = new Vector3(0, 1, 0);
        capsule.radius = 1f;
        capsule.isTrigger = true;
        Make("SpiderModel", 17, 0, spiderObject.transform).AddComponent<Animator>();
        spider = spiderObject.AddComponent<EnemyHealth>();
        spider.xP = xp;
        var ai = spiderObject.AddComponent<SpiderAI>();
        ai.agent = spiderObject.AddComponent<NavMeshAgent>();
        ai.player = player.transform;
        ai.attackPoint = Make("AttackPoint", 16.6f, 0.3f, spiderObject.transform).transform;
        ai.playerLayer = 1 << PlayerLayer;
        ai.attackDamage = 1;
        ai.touchDamage = 1;
        ai.playerKnockback = player.GetComponent<PlayerDamageKnockback>();
        ai.pointA = Make("PointA", 14, 0).transform;
        ai.pointB = Make("PointB", 20, 0).transform;
        ai.skinnedMesh = Make("SpiderMesh", 17, 0, spiderObject.transform).AddComponent<SkinnedMeshRenderer>();
        ai.skinnedMesh.materials = new[] { new Material() };

        // Lava at the far end
        Box(Make("Lava", 27, 0.2f), 4, 0.6f, true).gameObject.AddComponent<Lava>();
    }

    // ---------------- THE PLAY ----------------
    static void Play(float seconds)
    {
        // The 1e-4 margin keeps float drift from adding a frame: five steps of 0.02 can sum to
        // just under 0.1, and the loop would then run a sixth.
        for (float t = 0; t < seconds - 1e-4f; t += Frame) Engine.Frame(Frame);
    }

    static void Tap(KeyCode key)
    {
        Input.Press(key);
        Play(Frame);
        Input.Release(key);
    }

    static void WalkTo(float x)
    {
        Input.Press(KeyCode.D);
        // Holds D until the player's x reaches the target or 15 s (750 frames) pass; a target at
        // or left of the player returns at once.
        for (float t = 0; t < 15f && player.transform.position.x < x; t += Frame) Play(Frame);
        Input.Release(KeyCode.D);
    }

    // Prints the step and each value of the level that changed since the last report.
    static void Report(string step)
    {
        var hearts = new List<string>();
        foreach (Transform heart in health.heartsParent) hearts.Add(heart.GetComponent<Image>().sprite.name);
        var treasure = UnityEngine.Object.FindObjectOfType<EXP_collect>();
        var now = new Dictionary<string, string>
        {
            ["player x"] = player.transform.position.x.ToString("F1"),
            ["keys"] = player.GetComponent<KeyInventory>().currentKeys.ToString(),
            ["gate height"] = gate.gate.localPosition.y.ToString("F2"),
            ["chest"] = chest.isOpenedAlready ? "open" : "closed",
            ["treasure"] = treasure ? "at " + treasure.transform.position : "none",
            ["sword"] = player.GetComponent<Sword_Drawn>().isSwordDrawn ? "drawn" : "on hip",
            ["spider"] = spider ? (spider.isDie ? "dead" : "health " + spider.currentHealth) : "gone",
            ["spider x"] = spider ? spider.transform.position.x.ToString("F1") : "-",
            ["XP"] = XP.Instance.currentXP + " (level " + XP.Instance.currentLevel + ")",
            ["hearts"] = string.Join(" ", hearts),
            ["game over"] = health.gameOverUI.activeSelf ? "shown" : "no",
            ["time scale"] = Time.timeScale.ToString("F1"),
        };
        Console.WriteLine("== " + step);
        foreach (var pair in now)
        {
            // before stays null for a key never printed, so the first report shows bare values and
            // later ones show old -> new.
            shown.TryGetValue(pair.Key, out string before);
            if (before != pair.Value) Console.WriteLine("   " + pair.Key + ": " + (before ?? "") + (before == null ? "" : " -> ") + pair.Value);
            shown[pair.Key] = pair.Value;
        }
    }
}
