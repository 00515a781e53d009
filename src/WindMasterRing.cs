/*
 * Adds a craftable ring, cloned from the AmberPearl prefab, to the game through BepInEx, Harmony
 * and Jotunn, with two Harmony postfixes whose effects apply only while the ring is equipped.
 * Awake subscribes to Jotunn's vanilla-prefab event and patches the assembly, and when prefabs
 * become available RegisterRing builds the item, recipe, icon and equip status effect.
 * IsRingEquipped is the shared check both patches call: one removes the Wet status after
 * environment effects update, the other replaces the wind direction with the heading of the local
 * player's ship plus a slow sway.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BepInEx;
using HarmonyLib;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using Jotunn.Utils;
using UnityEngine;

namespace WindMasterRing
{
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    [BepInDependency(Jotunn.Main.ModGuid)]
    [NetworkCompatibility(CompatibilityLevel.EveryoneMustHaveMod, VersionStrictness.Minor)]
    public class WindMasterRingPlugin : BaseUnityPlugin
    {
        public const string PluginGuid = "peldaria.valheim.windmasterring";
        public const string PluginName = "Wind Master Ring";
        public const string PluginVersion = "1.0.0";
        public const string PrefabName = "WindMasterRing";

        private Harmony _harmony;

        private void Awake()
        {
            // Registration has to wait for this event because the ring clones a vanilla prefab,
            // which does not exist yet during Awake.
            PrefabManager.OnVanillaPrefabsAvailable += OnVanillaPrefabsAvailable;
            _harmony = new Harmony(PluginGuid);
            _harmony.PatchAll(Assembly.GetExecutingAssembly());
            Logger.LogInfo($"{PluginName} {PluginVersion} charge; attente des prefabs vanilla.");
        }

        private void OnVanillaPrefabsAvailable()
        {
            // Unsubscribing first makes registration run once even if the event fires again, and
            // the catch only logs, so a failed registration leaves the game running without the
            // ring.
            PrefabManager.OnVanillaPrefabsAvailable -= OnVanillaPrefabsAvailable;

            try
            {
                RegisterRing();
                Logger.LogInfo($"{PluginName} and recipe registered successfully.");
            }
            catch (Exception exception)
            {
                Logger.LogError($"Error while registering {PluginName}: {exception}");
            }
        }

        private void OnDestroy()
        {
            // Also removes the subscription in case the event never fired, then undoes only the
            // patches applied under this plugin's Harmony id.
            PrefabManager.OnVanillaPrefabsAvailable -= OnVanillaPrefabsAvailable;

            if (_harmony != null)
            {
                _harmony.UnpatchSelf();
            }
        }

        private void RegisterRing()
        {
            // One sprite serves both as the item icon and the status effect icon.
            Sprite icon = LoadEmbeddedSprite("WindMasterRing.assets.WindMasterRing.png");

            ItemConfig itemConfig = new ItemConfig();
            itemConfig.Name = PluginName;
            itemConfig.Description = "A ring fashioned from sea serpent scales and set with a magical pearl. Its wearer stays dry and commands favorable winds at sea.";
            itemConfig.CraftingStation = "piece_workbench";
            itemConfig.MinStationLevel = 3;
            itemConfig.Amount = 1;
            itemConfig.Icon = icon;

            // The recipe takes one Dragon Queen trophy, one amber pearl and four serpent scales at
            // a workbench of level 3 or higher.
            itemConfig.AddRequirement("TrophyDragonQueen", 1, 0);
            itemConfig.AddRequirement("AmberPearl", 1, 0);
            itemConfig.AddRequirement("SerpentScale", 4, 0);

            // The clone inherits the pearl's data, so the checks below stop with a message naming
            // the first missing part before anything is written into it.
            CustomItem item = new CustomItem(PrefabName, "AmberPearl", itemConfig);

            if (item == null) throw new Exception("CustomItem est null apres clonage de AmberPearl.");
            if (item.ItemDrop == null) throw new Exception("ItemDrop est null apres clonage de AmberPearl.");
            if (item.ItemDrop.m_itemData == null) throw new Exception("m_itemData est null apres clonage de AmberPearl.");
            if (item.ItemDrop.m_itemData.m_shared == null) throw new Exception("m_shared est null apres clonage de AmberPearl.");

            // These values override the pearl's shared data: the ring goes in the utility slot,
            // weighs 0.1 and never stacks.
            item.ItemDrop.m_itemData.m_shared.m_itemType = ItemDrop.ItemData.ItemType.Utility;
            item.ItemDrop.m_itemData.m_shared.m_weight = 0.1f;
            item.ItemDrop.m_itemData.m_shared.m_maxStackSize = 1;

            // The effect holds only a name, tooltip and icon; the dryness and tailwind in the
            // tooltip come from the Harmony patches below, not from the effect itself.
            StatusEffect statusEffect = ScriptableObject.CreateInstance<StatusEffect>();
            statusEffect.name = "SE_WindMasterRing";
            statusEffect.m_name = PluginName;
            statusEffect.m_tooltip = "Waterproof: immune to Wet effect.\nDragon Queen's Last Breath: the wind is always at your back when you sail.";
            statusEffect.m_icon = icon;

            CustomStatusEffect customStatusEffect = new CustomStatusEffect(statusEffect, false);
            ItemManager.Instance.AddStatusEffect(customStatusEffect);
            // The effect is registered with Jotunn first and then tied to the item, so it is
            // applied while the ring is worn.
            item.ItemDrop.m_itemData.m_shared.m_equipStatusEffect = customStatusEffect.StatusEffect;

            ItemManager.Instance.AddItem(item);
        }

        private static Sprite LoadEmbeddedSprite(string resourceName)
        {
            Assembly assembly = Assembly.GetExecutingAssembly();

            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            {
                if (stream == null)
                {
                    throw new FileNotFoundException("Ressource icone introuvable: " + resourceName);
                }

                // The buffer is sized to the whole resource so the PNG can be decoded in a single
                // pass.
                byte[] data = new byte[stream.Length];
                stream.Read(data, 0, data.Length);

                // The 2x2 size is only a starting size; LoadImage resizes the texture to the PNG's
                // real dimensions.
                Texture2D texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                texture.name = "WindMasterRing_Icon";
                if (!ImageConversion.LoadImage(texture, data, false))
                {
                    throw new Exception("Impossible de charger l'icone PNG.");
                }
                texture.wrapMode = TextureWrapMode.Clamp;

                // The sprite covers the whole texture, pivots at its centre and uses 100 pixels
                // per unit.
                return Sprite.Create(
                    texture,
                    new Rect(0f, 0f, texture.width, texture.height),
                    new Vector2(0.5f, 0.5f),
                    100f
                );
            }
        }

        /// <summary>
        /// Matches by drop prefab name against PrefabName; a null player, null inventory or an
        /// empty equipped list returns false, and null entries are skipped.
        /// </summary>
        public static bool IsRingEquipped(Player player)
        {
            if (player == null)
            {
                return false;
            }

            Inventory inventory = player.GetInventory();
            if (inventory == null)
            {
                return false;
            }

            List<ItemDrop.ItemData> equipped = inventory.GetEquippedItems();
            for (int i = 0; i < equipped.Count; i++)
            {
                ItemDrop.ItemData itemData = equipped[i];
                if (itemData == null || itemData.m_dropPrefab == null)
                {
                    continue;
                }

                if (itemData.m_dropPrefab.name == PrefabName)
                {
                    return true;
                }
            }

            return false;
        }
    }

    [HarmonyPatch(typeof(Player), "UpdateEnvStatusEffects")]
    internal static class RemoveExistingWetPatch
    {
        /// <summary>
        /// Running after the game's own environment update means any Wet status just applied is
        /// removed in the same update.
        /// </summary>
        private static void Postfix(Player __instance)
        {
            if (!WindMasterRingPlugin.IsRingEquipped(__instance))
            {
                return;
            }

            SEMan seMan = __instance.GetSEMan();
            if (seMan.HaveStatusEffect(SEMan.s_statusEffectWet))
            {
                seMan.RemoveStatusEffect(SEMan.s_statusEffectWet, true);
            }
        }
    }

    [HarmonyPatch(typeof(EnvMan), nameof(EnvMan.GetWindDir))]
    internal static class TailwindPatch
    {
        /// <summary>
        /// The result is rewritten for every GetWindDir caller on this client, but only while the
        /// local player wears the ring and controls or stands on a ship.
        /// </summary>
        private static void Postfix(ref Vector3 __result)
        {
            Player localPlayer = Player.m_localPlayer;
            if (localPlayer == null || !WindMasterRingPlugin.IsRingEquipped(localPlayer))
            {
                return;
            }

            Ship ship = localPlayer.GetControlledShip();
            if (ship == null)
            {
                ship = localPlayer.GetStandingOnShip();
            }

            if (ship == null)
            {
                return;
            }

            Vector3 forward = ship.transform.forward;
            // The heading is flattened to the horizontal plane; a nearly vertical forward with
            // squared length of 0.0001 or less leaves the game's wind unchanged.
            forward.y = 0f;
            if (forward.sqrMagnitude > 0.0001f)
            {
                float time = Time.time;
                // Two sine waves with periods of about 52 and 134 seconds sway the wind up to 30
                // degrees either side; at time 0 the drift is 0 and the wind points exactly along
                // the ship's bow.
                float smoothDrift =
                    Mathf.Sin(time * 0.12f) * 20.0f +
                    Mathf.Sin(time * 0.047f) * 10.0f;
                __result = Quaternion.Euler(0f, smoothDrift, 0f) * forward.normalized;
            }
        }
    }
}
