// Shared set-up for the tests: a fresh world, objects built as a scene holds them, and frames played.
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base for the test classes. xUnit builds a new instance for every test, so the constructor resets
/// shared state before each one. Because that state is global (keys, time scale, saved prefs, the
/// loaded scene), the assembly attribute above turns off parallel test runs.
/// </summary>
public abstract class Play
{
    protected Play()
    {
        // Any object left in XP.Instance by an earlier test is destroyed and the field cleared.
        if (XP.Instance) UnityEngine.Object.Destroy(XP.Instance.gameObject);
        XP.Instance = null;
        // Loading scene 0 discards the previous test's objects; each test then builds what it
        // needs itself.
        SceneManager.LoadScene(0);
        // Every key code is released, so a key a test left held does not carry over.
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) Input.Release(key);
        // Clearing PlayerPrefs makes each test start with nothing saved. Scene reloads inside a
        // test do not clear them, which is how some tests check remembered state.
        PlayerPrefs.DeleteAll();
        Time.timeScale = 1f;
        Frames(1);
    }

    // An object at a position, optionally under a parent, on a layer and with a tag.
    protected static GameObject Make(string name, Vector3 position, Transform parent = null, int layer = 0, string tag = "Untagged")
    {
        // A tag must be one defined in the project, or Unity throws when it is set.
        var go = new GameObject(name) { layer = layer, tag = tag };
        // The parent is set before the position, so the given position is in world space even
        // under a parent; a null parent leaves the object at the root.
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    // A component whose fields are set before its Awake, as a scene's are.
    protected static T Add<T>(GameObject go, Action<T> setup) where T : Component
    {
        // Deactivating the object while the component is added delays Awake and OnEnable until
        // reactivation, after setup has filled the fields. An object that was inactive on entry
        // stays inactive, and its Awake waits for a later activation.
        bool active = go.activeSelf;
        go.SetActive(false);
        T c = go.AddComponent<T>();
        setup(c);
        go.SetActive(active);
        return c;
    }

    protected static void Frames(int count, float seconds = 0.02f)
    {
        // Each pass advances the engine by one frame of the given length; a count of zero or less
        // plays nothing.
        for (int i = 0; i < count; i++) Engine.Frame(seconds);
    }

    /// <summary>
    /// The frame count is rounded up, so at least the requested time passes. For example, 0.05 s in
    /// 0.02 s steps gives 2.5, which is played as 3 frames.
    /// </summary>
    protected static void Seconds(float total, float step = 0.02f) => Frames((int)Math.Ceiling(total / step), step);

    /// <summary>
    /// Masks are built as 1 &lt;&lt; layer; for example, the ground mask 1 &lt;&lt; 8 is 256.
    /// </summary>
    protected const int PlayerLayer = 3, GroundLayer = 8, EnemyLayer = 9, ChestLayer = 10;

    protected class Hero
    {
        public GameObject go;
        public PlayerController2_5D controller;
        public Sword_Drawn sword;
        public PlayerCombat combat;
        public PlayerHealth health;
        public KeyInventory keys;
        public Animator animator;
        public MobileControlManager mobile;
        public Unity.Cinemachine.CinemachineBasicMultiChannelPerlin noise;
        public AudioSource audio;
    }

    protected static GameObject Ground(float fromX, float toX, float topY = 0f)
    {
        // The box is one unit tall and centred half a unit below topY, so its upper face lies at
        // topY. From -20 to 60 gives a centre x of 20 and a width of 80.
        var ground = Make("Ground", new Vector3((fromX + toX) / 2, topY - 0.5f, 0), layer: GroundLayer);
        ground.AddComponent<BoxCollider>().size = new Vector3(toX - fromX, 1, 4);
        return ground;
    }

    // The player as the level's scene holds it, standing on a ground from x -20 to 60.
    protected static Hero Player(float x = 0f, bool mobile = false)
    {
        Ground(-20, 60);
        var h = new Hero();
        // The mobile UI is built even for desktop runs, and the tests switch between key and
        // button input with isMobileControls. The hand button starts hidden and carries a Button,
        // so tests can click it.
        var ui = Make("MobileUI", Vector3.zero);
        h.mobile = ui.AddComponent<MobileControlManager>();
        h.mobile.isMobileControls = mobile;
        h.mobile.swordButton = Make("SwordButton", Vector3.zero, ui.transform);
        h.mobile.handButton = Make("HandButton", Vector3.zero, ui.transform);
        h.mobile.handButton.AddComponent<UnityEngine.UI.Button>();
        h.mobile.handButton.SetActive(false);

        h.go = Make("Player", new Vector3(x, 0, 0), layer: PlayerLayer, tag: "Player");
        Transform t = h.go.transform;
        var cc = h.go.AddComponent<CharacterController>();
        // The capsule spans y 0.02 to 1.0 above the player's origin, that is, centre 0.51 minus or
        // plus half the 0.98 height. The crouch test expects the height to drop to 0.72.
        cc.center = new Vector3(0, 0.51f, 0);
        cc.height = 0.98f;
        cc.radius = 0.25f;
        h.animator = Make("Model", new Vector3(x, 0, 0), t).AddComponent<Animator>();
        h.audio = h.go.AddComponent<AudioSource>();

        // AddComponent on an active object runs Awake at once, before the fields set after it.
        // Start comes on the next played frame, by which time Player has filled every field.
        h.controller = h.go.AddComponent<PlayerController2_5D>();
        h.controller.groundCheck = Make("GroundCheck", new Vector3(x, 0, 0), t).transform;
        h.controller.groundMask = 1 << GroundLayer;
        h.controller.MobileControlManager = h.mobile;
        h.controller.audioSource = h.audio;
        h.controller.walkClip = new AudioClip();

        h.sword = h.go.AddComponent<Sword_Drawn>();
        h.sword.animator = h.animator;
        h.sword.swordOnHip = Make("SwordOnHip", Vector3.zero, t);
        h.sword.swordInHand = Make("SwordInHand", Vector3.zero, t);
        h.sword.MobileControlManager = h.mobile;
        h.controller.sword_Drawn = h.sword;

        var cam = Make("VirtualCamera", Vector3.zero);
        h.noise = cam.AddComponent<Unity.Cinemachine.CinemachineBasicMultiChannelPerlin>();
        // PlayerSwordEffects goes through Add, so its camera and noise profile are set before its
        // Awake.
        var effects = Add<PlayerSwordEffects>(h.go, e =>
        {
            e.virtualCamera = cam;
            e.attackNoiseProfile = ScriptableObject.CreateInstance<Unity.Cinemachine.NoiseSettings>();
        });

        // This is a two-step combo whose second attack is heavy. Each override controller is named
        // after its attack, and tests compare the animator's controller with these objects to tell
        // which attack ran.
        var combo = ScriptableObject.CreateInstance<ComboSO>();
        for (int i = 0; i < 2; i++)
        {
            var attack = ScriptableObject.CreateInstance<AttackSO>();
            attack.name = "Attack" + (i + 1);
            attack.animatorOV = new AnimatorOverrideController { name = attack.name };
            attack.attackSFX = new AudioClip();
            attack.isHeavyAttack = i == 1;
            combo.attacks.Add(attack);
        }
        h.combat = h.go.AddComponent<PlayerCombat>();
        h.combat.combo = combo;
        h.combat.animator = h.animator;
        h.combat.sword_Drawn = h.sword;
        h.combat.swordEffects = effects;
        h.combat.audioSource = h.audio;
        h.combat.MobileControlManager = h.mobile;

        var damage = h.go.AddComponent<SwordDamage>();
        // The cast point sits 0.8 ahead and half a unit up. The damage tests expect an enemy at x
        // 1.2 to be hit and one at x 3 not.
        damage.castPoint = Make("CastPoint", new Vector3(x + 0.8f, 0.5f, 0), t).transform;
        damage.enemyLayer = 1 << EnemyLayer;

        h.health = h.go.AddComponent<PlayerHealth>();
        h.health.heartsParent = Make("Hearts", Vector3.zero).transform;
        // The heart prefab is an inactive template with an Image; the tests read each heart
        // child's sprite name: full, half or empty.
        h.health.heartPrefab = new GameObject("Heart");
        h.health.heartPrefab.AddComponent<UnityEngine.UI.Image>();
        h.health.heartPrefab.SetActive(false);
        h.health.fullHeart = new Sprite { name = "full" };
        h.health.halfHeart = new Sprite { name = "half" };
        h.health.emptyHeart = new Sprite { name = "empty" };
        h.health.gameOverUI = Make("GameOver", Vector3.zero);
        h.health.playerAnimator = h.animator;
        h.health.PlayerController2_5D = h.controller;
        h.health.PlayerCombat = h.combat;
        h.health.Sword_Drawn = h.sword;

        h.go.AddComponent<PlayerDamageKnockback>();
        h.keys = h.go.AddComponent<KeyInventory>();
        h.keys.keyUI = Make("KeyUI", Vector3.zero);
        h.keys.keyText = h.keys.keyUI.AddComponent<TMPro.TextMeshProUGUI>();

        var chestRay = h.go.AddComponent<PlayerChestRay>();
        chestRay.rayOrigin = Make("RayOrigin", new Vector3(x, 0.5f, 0), t).transform;
        // Turning 90 degrees about y swings the ray's forward from +z to +x, toward the chest and
        // gate zones that the world tests place at x 1.
        chestRay.rayOrigin.rotation = Quaternion.Euler(0, 90, 0);
        chestRay.chestLayer = 1 << ChestLayer;
        return h;
    }

    // A key pressed for one frame, then released.
    protected static void Tap(KeyCode key)
    {
        Input.Press(key);
        Frames(1);
        Input.Release(key);
    }
}
