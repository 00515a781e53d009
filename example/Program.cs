// The host's part: the mod loader and the game, on the stand-ins in stubs/.
using System;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;
using WindMasterRing;

WindMasterRingPlugin plugin = new GameObject("BepInEx").AddComponent<WindMasterRingPlugin>();
// The plugin is added first so that it is listening when the vanilla prefabs arrive. This call is
// what fills ItemManager's list, and without an AmberPearl base, Items[0] on the next line would
// throw.
PrefabManager.SetVanillaPrefabs(new GameObject("AmberPearl").AddComponent<ItemDrop>().gameObject);
CustomItem ring = ItemManager.Instance.Items[0];
Console.WriteLine($"{ring.ItemPrefab.name} at {ring.ItemConfig.CraftingStation} {string.Join(", ", ring.ItemConfig.Requirements)}");

Player player = Player.m_localPlayer = new GameObject("Player").AddComponent<Player>();
player.GetInventory().AddItem(ring.ItemPrefab).m_equipped = true;
player.m_inRain = true;
player.UpdateEnvStatusEffects(1f);
Console.WriteLine($"Equipped: {WindMasterRingPlugin.IsRingEquipped(player)}, Wet in rain: {player.GetSEMan().HaveStatusEffect(SEMan.s_statusEffectWet)}");

EnvMan envMan = new GameObject("EnvMan").AddComponent<EnvMan>();
// The game's own wind points along -x, away from the bow set below, so the printout shows whether
// the wind follows the bow (0.60, 0.00, 0.80) or keeps the game's value.
envMan.m_windDir = new Vector3(-1f, 0f, 0f);
player.m_controlledShip = new GameObject("Ship").AddComponent<Ship>();
player.m_controlledShip.transform.forward = new Vector3(0.6f, 0f, 0.8f);
foreach (float time in new[] { 0f, 40f })
{
    Time.time = time;
    Console.WriteLine($"Bow {player.m_controlledShip.transform.forward}, wind at time {time}: {envMan.GetWindDir()}");
}
// With the plugin gone, GetWindDir is expected to give the game's (-1.00, 0.00, 0.00) again.
UnityEngine.Object.Destroy(plugin);
Console.WriteLine($"Plugin destroyed, the game's wind: {envMan.GetWindDir()}");
