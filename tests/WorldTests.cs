/*
 * These tests cover level pieces around the player: chests, keys and gates, a mission wall raised
 * when a boss falls, NPC chat zones, option routing, a following companion, and a machine armed by
 * an unlock zone. Builders create each piece with Add so its fields are set before Awake; the test
 * then plays frames and checks objects, UI and PlayerPrefs. Several tests load a scene mid-test
 * and rebuild a piece. Since only the Play constructor clears PlayerPrefs, the rebuilt piece is
 * expected to start in its saved state.
 */
using System.Linq;
using player2_sdk;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WorldTests : Play
{
    static GameObject O(string n, float x = 0, float y = 0, Transform p = null) => Make(n, new Vector3(x, y, 0), p);

    /// <summary>
    /// The chest stands at x 1 on ChestLayer, in line with the player's ray from x 0 at y 0.5
    /// facing +x.
    /// </summary>
    static ChestTreasure Chest()
    {
        var go = Make("Chest", new Vector3(1, 0.5f, 0), layer: ChestLayer);
        go.AddComponent<BoxCollider>();
        // The gem template lies at x 50, outside the Loot sphere. The prefab list holds it twice,
        // so an opening is expected to add two copies.
        var gem = Make("Gem", new Vector3(50, 0, 0), layer: 11);
        gem.AddComponent<BoxCollider>();
        return Add<ChestTreasure>(go, c =>
        {
            c.chestID = 3;
            c.chestTop = O("Lid", 1, 1, go.transform).transform;
            c.treasureSpawnPoint = go.transform;
            c.treasurePrefabs = new[] { gem, gem };
            c.textE = O("E");
            c.textE.SetActive(false);
        });
    }

    /// <summary>
    /// Counts layer-11 colliders within one unit of the chest, where spawned treasure is expected.
    /// </summary>
    static int Loot() => Physics.OverlapSphere(new Vector3(1, 0.5f, 0), 1, 1 << 11).Length;
    /// <summary>
    /// The lid counts as open when its forward axis points nearly straight down.
    /// </summary>
    static bool LidOpen(ChestTreasure c) => c.chestTop.forward.y < -0.9f;

    [Fact]
    public void ChestShowsEOpensOnceWithESpawnsTreasureAndStaysOpenOnNextStart()
    {
        Player();
        var c = Chest();
        Frames(1);
        Assert.True(c.textE.activeSelf);
        Tap(KeyCode.E);
        Seconds(1);
        Assert.True(LidOpen(c));
        Assert.Equal(2, Loot());
        Assert.False(c.textE.activeSelf);
        // A second OpenChest on an open chest adds no treasure.
        c.OpenChest();
        Seconds(1);
        Assert.Equal(2, Loot());

        // After the reload the rebuilt chest is expected to be open, with no prompt and no
        // treasure from E.
        SceneManager.LoadScene(0);
        Player();
        c = Chest();
        Frames(1);
        Assert.True(LidOpen(c));
        Assert.False(c.textE.activeSelf);
        Tap(KeyCode.E);
        Seconds(1);
        Assert.Equal(0, Loot());
    }

    [Fact]
    public void MobileChestSwapsSwordForHandAndOpensByHandButton()
    {
        var h = Player(0, true);
        var c = Chest();
        Frames(1);
        // On mobile, the hand button replaces the sword button while the chest is in the ray, and
        // the E prompt stays hidden.
        Assert.True(h.mobile.handButton.activeSelf);
        Assert.False(h.mobile.swordButton.activeSelf);
        Assert.False(c.textE.activeSelf);
        h.go.GetComponent<PlayerChestRay>().OpenChestMobileButton();
        Seconds(1);
        Assert.Equal(2, Loot());
        Assert.False(h.mobile.handButton.activeSelf);
        Assert.True(h.mobile.swordButton.activeSelf);
    }

    static Gate MakeGate(int need)
    {
        // The bars start at x 2 and are meant to rise to y 3; detection uses the zone's own
        // transform and the player mask 1 << 3.
        var go = Make("GateZone", new Vector3(1, 0.5f, 0));
        return Add<Gate>(go, g =>
        {
            g.gate = O("Bars", 2).transform;
            g.openY = 3;
            g.detectOrigin = go.transform;
            g.playerLayer = 1 << PlayerLayer;
            g.interactText = O("Open");
            g.needKeyText = O("NeedKey");
            g.lockObject = O("Lock");
            g.keyRequired = need;
        });
    }

    [Fact]
    public void KeyIsPickedUpAndCountedAndGateOpensWithEAndStaysOpen()
    {
        var h = Player();
        // The key's unit box spans x -0.1 to 0.9 and overlaps the player at x 0, so it is
        // collected on the first frame.
        var key = Make("Key", new Vector3(0.4f, 0.5f, 0));
        key.AddComponent<BoxCollider>().isTrigger = true;
        key.AddComponent<Key>();
        var g = MakeGate(1);
        Frames(1);
        Assert.Equal(1, h.keys.currentKeys);
        Assert.Equal("1", h.keys.keyText.text);
        Assert.Equal(1, PlayerPrefs.GetInt("PLAYER_KEYS_TEST"));
        Seconds(0.2f);
        Assert.False(key);
        Assert.True(g.interactText.activeSelf);
        // Within 4 s the bars reach y 3, the lock hides and the only key is spent, which hides the
        // key UI.
        Tap(KeyCode.E);
        Seconds(4);
        Assert.Equal(3f, g.gate.position.y);
        Assert.False(g.lockObject.activeSelf);
        Assert.Equal(0, h.keys.currentKeys);
        Assert.False(h.keys.keyUI.activeSelf);

        // Only the gate is rebuilt, and it is expected to start open with the lock hidden.
        SceneManager.LoadScene(0);
        g = MakeGate(1);
        Frames(1);
        Assert.Equal(3f, g.gate.position.y);
        Assert.False(g.lockObject.activeSelf);
    }

    [Fact]
    public void TooFewKeysShowNeedKeyKeepGateShutAndResetKeysClears()
    {
        var h = Player();
        h.keys.AddKey(1);
        var g = MakeGate(2);
        Frames(1);
        // One key against two required shows the need-key text, and E leaves the bars at y 0.
        Assert.True(g.needKeyText.activeSelf);
        Assert.False(g.interactText.activeSelf);
        Tap(KeyCode.E);
        Seconds(2);
        Assert.Equal(0f, g.gate.position.y);
        // UseKey fails with too few keys and spends none; ResetKeys hides the UI and deletes the
        // saved count.
        Assert.False(h.keys.UseKey(2));
        Assert.Equal(1, h.keys.currentKeys);
        h.keys.ResetKeys();
        Assert.False(h.keys.keyUI.activeSelf);
        Assert.False(PlayerPrefs.HasKey("PLAYER_KEYS_TEST"));
    }

    [Fact]
    public void MobileGateSwapsToHandAndOpensOnHandClickForOneKey()
    {
        var h = Player(0, true);
        h.keys.AddKey(2);
        var g = MakeGate(1);
        Frames(1);
        Assert.True(h.mobile.handButton.activeSelf);
        Assert.False(g.interactText.activeSelf);
        // Two clicks with a frame between open the gate, and only one of the two keys is spent.
        h.mobile.handButton.GetComponent<Button>().onClick.Invoke();
        Frames(1);
        h.mobile.handButton.GetComponent<Button>().onClick.Invoke();
        Seconds(4);
        Assert.Equal(3f, g.gate.position.y);
        Assert.Equal(1, h.keys.currentKeys);
        Assert.False(h.mobile.handButton.activeSelf);
        Assert.True(h.mobile.swordButton.activeSelf);
    }

    static Player2Npc Npc() => O("Npc").AddComponent<Player2Npc>();

    /// <summary>
    /// Builds a wall carrying AltMission1 with its own sound and man object, so the test can build
    /// it once per scene.
    /// </summary>
    static (Transform, AudioSource, GameObject) Alt()
    {
        var w = O("Wall", 0, 2);
        var man = O("Man");
        var a = w.AddComponent<AudioSource>();
        Add<AltMission1>(w, m => { m.wallGate = w.transform; m.manObject = man; m.gateAudioSource = a; m.gateOpenSound = new AudioClip(); });
        return (w.transform, a, man);
    }

    [Fact]
    public void PlantBossAtZeroSavesMissionRaisesWallGateWithSoundAndOtherSceneGateOpens()
    {
        var boss = O("Plant");
        var hp = boss.AddComponent<EnemyHealth>();
        var wall = O("Wall", 0, 2);
        var a = wall.AddComponent<AudioSource>();
        Add<Mission1Gameplay>(O("Mission"), m =>
        {
            m.plantBossHealth = hp; m.plantBossObject = boss; m.wallGate = wall.transform;
            m.gateAudioSource = a; m.gateOpenSound = new AudioClip();
        });
        var (alt, _, man) = Alt();
        Seconds(1);
        Assert.Equal(0f, wall.transform.position.y);
        Assert.Equal(0f, alt.position.y);
        Assert.True(man.activeSelf);
        // Zeroing the boss's health is enough: within 4 s the defeat is saved, the boss is hidden,
        // and the wall rises to 5 with one sound.
        hp.currentHealth = 0;
        Seconds(4);
        Assert.Equal(1, PlayerPrefs.GetInt("Mission1_PlantBoss_Defeated"));
        Assert.False(boss.activeSelf);
        Assert.Equal(5f, wall.transform.position.y);
        Assert.Single(a.oneShots);

        // In scene 2 the saved flag alone raises the rebuilt wall to 5 with one sound and hides
        // the man.
        SceneManager.LoadScene(2);
        var (alt2, a2, man2) = Alt();
        Seconds(4);
        Assert.Equal(5f, alt2.position.y);
        Assert.False(man2.activeSelf);
        Assert.Single(a2.oneShots);
    }

    [Fact]
    public void ChatZoneStopsPlayerAndSendsStartMessageEndChatFreesAndSaves()
    {
        var h = Player();
        var npc = Npc();
        var zone = O("Zone", 1, 0.5f);
        zone.AddComponent<BoxCollider>().isTrigger = true;
        var cv = O("Chat").AddComponent<CanvasGroup>();
        var end = O("End");
        end.SetActive(false);
        var chat = Add<Player2Chat>(zone, c =>
        {
            c.playerController = h.controller; c.playerCombat = h.combat; c.swordDrawn = h.sword;
            c.chatCanvas = cv; c.player2Npc = npc; c.Button = end;
        });
        Frames(1);
        Assert.Equal(0f, cv.alpha);
        Input.Press(KeyCode.D);
        Seconds(0.5f);
        Input.Release(KeyCode.D);
        // Entering the zone disables movement, combat and sword, shows the canvas and sends the
        // start message once.
        Assert.False(h.controller.enabled || h.combat.enabled || h.sword.enabled);
        Assert.Equal(1f, cv.alpha);
        Assert.Equal(new[] { chat.startMessage }, npc.sentMessages);
        // ButtonEND only reveals the end button. EndChat restores control, hides the canvas, saves
        // the done flag, and the chat component is expected to be destroyed.
        chat.ButtonEND();
        Assert.True(end.activeSelf);
        chat.EndChat();
        Frames(1);
        Assert.True(h.controller.enabled && h.combat.enabled && h.sword.enabled);
        Assert.Equal(0f, cv.alpha);
        Assert.Equal(1, PlayerPrefs.GetInt("PLAYER2_CHAT_DONE"));
        Assert.False(chat);
    }

    [Fact]
    public void BramChatGivesClueEOpensGateAndLaterChatKnowsGateIsOpen()
    {
        Player();
        var npc = Npc();
        var cv = O("Talk").AddComponent<CanvasGroup>();
        // Bram at x 1.5 faces -x, and the gate ray at -1.5 faces +x, so the player at 0 lies
        // between both origins.
        var bram = O("Bram", 1.5f, 0.5f);
        bram.transform.rotation = Quaternion.Euler(0, -90, 0);
        var gr = O("GateRay", -1.5f, 0.5f);
        gr.transform.rotation = Quaternion.Euler(0, 90, 0);
        var b = Add<BramChatPuzzle>(bram, x =>
        {
            x.gate = O("BramGate").transform; x.chatRayOrigin = bram.transform; x.gateRayOrigin = gr.transform;
            x.playerLayer = 1 << PlayerLayer; x.interactText = O("Talk?"); x.conversationCanvas = cv; x.player2Npc = npc;
        });
        Frames(1);
        Assert.True(b.interactText.activeSelf);
        // The gate height is compared to one decimal place, because it is expected to be near 5
        // after 4 s.
        Tap(KeyCode.E);
        Assert.Equal(1f, cv.alpha);
        Assert.Contains("Kaal", npc.sentMessages.Single());
        Seconds(4);
        Assert.Equal(5f, b.gate.position.y, 1);
        Assert.Equal(1, PlayerPrefs.GetInt("BRAM_GATE_OPEN"));
        b.EndConversation();
        Assert.Equal(0f, cv.alpha);
        // A later talk sends a message saying the gate is already open.
        Tap(KeyCode.E);
        Assert.Contains("already open", npc.sentMessages[1]);
    }

    [Fact]
    public void ShownOptionIsSelectedAndRoutedToItsNpc()
    {
        var o = O("Options");
        Player2Npc tara = Npc(), bram = Npc();
        var texts = new TextMeshProUGUI[2];
        for (int i = 0; i < 2; i++)
        {
            var box = O("Box" + i);
            box.SetActive(false);
            texts[i] = O("Text", 0, 0, box.transform).AddComponent<TextMeshProUGUI>();
        }
        Add<OptionDispatcher>(o, _ => { });
        Add<OptionNpcRouter>(o, r => r.npcList = new() { new() { npcId = "tara", npc = tara }, new() { npcId = "bram", npc = bram } });
        var ui = Add<OptionUIManager>(o, u => u.optionTexts = texts);
        // The second line fills the second text and shows its box; selecting it sends the line to
        // bram only and hides the box again.
        OptionDispatcher.Instance.ShowOptions("bram", "Hi", "Open the gate");
        Assert.Equal("Open the gate", texts[1].text);
        Assert.True(texts[1].transform.parent.gameObject.activeSelf);
        ui.SelectOption(1);
        Assert.Equal(new[] { "Open the gate" }, bram.sentMessages);
        Assert.Empty(tara.sentMessages);
        Assert.False(texts[1].transform.parent.gameObject.activeSelf);
    }

    [Fact]
    public void TaraRunsToCatchUpFollowsIntoRadiusAndCrouchesUnderLowCeiling()
    {
        var p = O("Player");
        var t = O("Tara", -10);
        var anim = O("Model", -10, 0, t.transform).AddComponent<Animator>();
        var agent = t.AddComponent<NavMeshAgent>();
        // Both ray points are Tara's own transform, and the crouch mask is layer 11.
        Add<TaraAI>(t, a => { a.player = p.transform; a.forwardRayPoint = a.roofRayPoint = t.transform; a.crouchMask = 1 << 11; });
        Frames(1);
        // Ten units behind, she runs at speed 4.5 with Speed at 1, and within 4 s she is expected
        // inside 3 units of the player.
        Assert.Equal(4.5f, agent.speed);
        Assert.Equal(1f, anim.GetFloat("Speed"));
        Seconds(4);
        Assert.InRange(Vector3.Distance(t.transform.position, p.transform.position), 0f, 3f);
        Assert.False(anim.GetBool("Crouch"));
        // A roof 1.2 up on layer 11 makes her crouch and slow to 1.5 within one frame.
        var roof = Make("Roof", new Vector3(0, 1.2f, 0), layer: 11);
        roof.AddComponent<BoxCollider>().size = new Vector3(10, 0.4f, 2);
        Frames(1);
        Assert.True(anim.GetBool("Crouch"));
        Assert.Equal(1.5f, agent.speed);
    }

    static TriggerUseMachine Machine(System.Action used)
    {
        var m = O("Machine");
        m.AddComponent<BoxCollider>().isTrigger = true;
        var info = O("Info").AddComponent<TextMeshProUGUI>();
        // The listener calls the given action, so the test can count uses across both machines it
        // builds.
        return Add<TriggerUseMachine>(m, x => { x.infoText = info; x.OnUseEvent.AddListener(() => used()); });
    }

    [Fact]
    public void MachineArmedByUnlockZoneIsUsedOnceByEAndRemembered()
    {
        int used = 0;
        var p = Make("P", new Vector3(-5, 0, 0), tag: "Player");
        p.AddComponent<BoxCollider>();
        var m = Machine(() => used++);
        var u = O("Unlock", 5);
        u.AddComponent<BoxCollider>().isTrigger = true;
        Add<UnlockTrigger>(u, x => x.onTriggerEnterEvent.AddListener(m.OnTheTriggerMachine));
        Frames(1);
        Assert.False(m.infoText.gameObject.activeSelf);
        p.transform.position = Vector3.zero;
        // E before the unlock zone is reached shows the no-reason message and uses nothing.
        Tap(KeyCode.E);
        Assert.Equal(m.noReasonMessage, m.infoText.text);
        Assert.Equal(0, used);
        // Reaching the zone arms the machine through its event and deactivates the zone.
        p.transform.position = new Vector3(5, 0, 0);
        Frames(1);
        Assert.False(u.activeSelf);
        p.transform.position = Vector3.zero;
        Frames(1);
        Assert.Equal(m.useMessage, m.infoText.text);
        // Two taps of E use the machine once and hide the info text.
        Tap(KeyCode.E);
        Tap(KeyCode.E);
        Assert.Equal(1, used);
        Assert.False(m.infoText.gameObject.activeSelf);

        SceneManager.LoadScene(0);
        p = Make("P", Vector3.zero, tag: "Player");
        p.AddComponent<BoxCollider>();
        m = Machine(() => used++);
        // A new machine armed directly after the reload is expected to remember the earlier use,
        // so E leaves the count at 1.
        m.OnTheTriggerMachine();
        Frames(1);
        Tap(KeyCode.E);
        Assert.Equal(1, used);
    }
}
