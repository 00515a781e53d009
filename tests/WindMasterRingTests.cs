using System;
using System.IO;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using WindMasterRing;
using Xunit;

// One class, so that the tests, which share Harmony and statics, run one at a time.
public class WindMasterRingTests : IDisposable
{
    private readonly EnvMan m_envMan = new GameObject("EnvMan").AddComponent<EnvMan>();
    private readonly Player m_player = Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
    private readonly WindMasterRingPlugin m_plugin = new GameObject("BepInEx").AddComponent<WindMasterRingPlugin>();

    public WindMasterRingTests()
    {
        // ItemManager.Instance is static, so a ring from an earlier test would otherwise still be
        // listed when Items[0] and Assert.Single look.
        ItemManager.Instance.Items.Clear();
        m_player.m_inRain = true;
        m_player.m_controlledShip = new GameObject("Ship").AddComponent<Ship>();
        // (0.6, 0, 0.8) already has length 1 and no y, so it is exactly the wind expected at time
        // 0.
        m_player.m_controlledShip.transform.forward = new Vector3(0.6f, 0f, 0.8f);
    }

    public void Dispose() => UnityEngine.Object.Destroy(m_plugin);

    private static GameObject Prefab(string name) => new GameObject(name).AddComponent<ItemDrop>().gameObject;

    private ItemDrop.ItemData CarryRing()
    {
        PrefabManager.SetVanillaPrefabs(Prefab("AmberPearl"));
        return m_player.GetInventory().AddItem(ItemManager.Instance.Items[0].ItemPrefab);
    }

    private static bool IsWetAfterUpdate(Player player)
    {
        player.UpdateEnvStatusEffects(1f);
        return player.GetSEMan().HaveStatusEffect(SEMan.s_statusEffectWet);
    }

    [Fact]
    public void RingIsRegisteredOnce()
    {
        CarryRing();
        PrefabManager.SetVanillaPrefabs(Prefab("AmberPearl"));

        CustomItem ring = Assert.Single(ItemManager.Instance.Items);
        ItemDrop.ItemData.SharedData shared = ring.ItemDrop.m_itemData.m_shared;
        Assert.Equal((ItemDrop.ItemData.ItemType.Utility, 0.1f, 1, "SE_WindMasterRing"), (shared.m_itemType, shared.m_weight, shared.m_maxStackSize, shared.m_equipStatusEffect.name));
        Assert.Equal("piece_workbench 3 (TrophyDragonQueen, 1, 0), (AmberPearl, 1, 0), (SerpentScale, 4, 0)", $"{ring.ItemConfig.CraftingStation} {ring.ItemConfig.MinStationLevel} {string.Join(", ", ring.ItemConfig.Requirements)}");
    }

    [Fact]
    public void RegistrationWithoutAmberPearlLogsTheError()
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // Only SerpentScale is supplied, so the AmberPearl base is missing. Output is redirected
        // just around this call.
        PrefabManager.SetVanillaPrefabs(Prefab("SerpentScale"));
        Console.SetOut(console);

        Assert.Empty(ItemManager.Instance.Items);
        Assert.Contains("Error while registering", log.ToString());
    }

    [Fact]
    public void OnlyTheRingsWearerStaysDry()
    {
        CarryRing().m_equipped = true;
        Player other = new GameObject("Player").AddComponent<Player>();
        other.m_inRain = true;
        // The other player wears a plain AmberPearl and is not the local player, so only the
        // ring's wearer is expected to stay dry.
        other.GetInventory().AddItem(Prefab("AmberPearl")).m_equipped = true;

        Assert.Equal((false, true), (IsWetAfterUpdate(m_player), IsWetAfterUpdate(other)));
    }

    [Fact]
    public void WindBlowsAlongTheBowOfTheWearersShip()
    {
        ItemDrop.ItemData ring = CarryRing();
        ring.m_equipped = true;
        Time.time = 0f;
        Assert.Equal("(0.60, 0.00, 0.80)", m_envMan.GetWindDir().ToString());

        // A passenger on a pitching hull, later.
        Ship ship = m_player.m_standingOnShip = m_player.m_controlledShip;
        m_player.m_controlledShip = null;
        // Flattened, (1.2, 0.5, 1.6) becomes (1.2, 0, 1.6), the same heading as (0.6, 0, 0.8) once
        // normalised. The checks below expect the wind at time 40 to be flat, within about 30
        // degrees of that heading (cos 30° ≈ 0.866), and not exactly on it (0.9999).
        ship.transform.forward = new Vector3(1.2f, 0.5f, 1.6f);
        Time.time = 40f;
        Vector3 wind = m_envMan.GetWindDir();
        Assert.Equal(0f, wind.y);
        Assert.InRange(wind.x * 0.6f + wind.z * 0.8f, 0.866f, 0.9999f);

        ring.m_equipped = false;
        Assert.Equal(m_envMan.m_windDir, m_envMan.GetWindDir());
        ring.m_equipped = true;
        // A bow pointing straight up has no level heading, so the game's wind is expected back.
        ship.transform.forward = new Vector3(0f, 1f, 0f);
        Assert.Equal(m_envMan.m_windDir, m_envMan.GetWindDir());
    }

    [Fact]
    public void DestroyedPluginLeavesTheGameAsItWas()
    {
        // Destroyed before the vanilla prefabs come.
        m_player.GetInventory().AddItem(Prefab(WindMasterRingPlugin.PrefabName)).m_equipped = true;
        UnityEngine.Object.Destroy(m_plugin);
        PrefabManager.SetVanillaPrefabs(Prefab("AmberPearl"));

        Assert.Empty(ItemManager.Instance.Items);
        Assert.Equal(m_envMan.m_windDir, m_envMan.GetWindDir());
        // An equipped item with the ring's prefab name still leaves the player wet once the plugin
        // is destroyed.
        Assert.True(IsWetAfterUpdate(m_player));
    }
}
