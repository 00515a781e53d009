// A stand-in for Jotunn, not that library.
using System;
using System.Collections.Generic;
using System.Linq;
using Jotunn.Configs;
using Jotunn.Entities;
using Jotunn.Managers;
using UnityEngine;

namespace Jotunn
{
    public static class Main
    {
        public const string ModGuid = "jotunn";
    }
}

namespace Jotunn.Utils
{
    public enum CompatibilityLevel
    {
        EveryoneMustHaveMod
    }

    public enum VersionStrictness
    {
        Minor
    }

    public class NetworkCompatibility : Attribute
    {
        public NetworkCompatibility(CompatibilityLevel level, VersionStrictness strictness)
        {
        }
    }
}

namespace Jotunn.Managers
{
    public static class PrefabManager
    {
        internal static Dictionary<string, GameObject> s_vanillaPrefabs;

        public static event Action OnVanillaPrefabsAvailable;

        /// <summary>
        /// Here the caller supplies the prefabs, and each call replaces them and raises the event.
        /// Jotunn raises OnVanillaPrefabsAvailable itself when the game has loaded its prefabs.
        /// </summary>
        public static void SetVanillaPrefabs(params GameObject[] prefabs)
        {
            s_vanillaPrefabs = prefabs.ToDictionary(prefab => prefab.name);
            OnVanillaPrefabsAvailable?.Invoke();
        }
    }

    public class ItemManager
    {
        public static readonly ItemManager Instance = new();
        public readonly List<CustomItem> Items = new();

        public void AddItem(CustomItem item) => Items.Add(item);
        /// <summary>
        /// Keeps nothing in this stub, unlike Jotunn, which adds the effect for the game to use.
        /// </summary>
        public void AddStatusEffect(CustomStatusEffect statusEffect)
        {
        }
    }
}

namespace Jotunn.Configs
{
    public class ItemConfig
    {
        public string Name;
        public string Description;
        public string CraftingStation;
        public int MinStationLevel;
        public int Amount;
        public Sprite Icon;
        public readonly List<(string Item, int Amount, int AmountPerLevel)> Requirements = new();

        public void AddRequirement(string item, int amount, int amountPerLevel) => Requirements.Add((item, amount, amountPerLevel));
    }
}

namespace Jotunn.Entities
{
    public class CustomItem
    {
        public readonly GameObject ItemPrefab;
        public readonly ItemDrop ItemDrop;
        public readonly ItemConfig ItemConfig;

        // A copy of the vanilla shared data, or no ItemDrop without that prefab.
        public CustomItem(string name, string basePrefabName, ItemConfig itemConfig)
        {
            ItemConfig = itemConfig;
            if (PrefabManager.s_vanillaPrefabs.TryGetValue(basePrefabName, out GameObject basePrefab))
            {
                ItemPrefab = new GameObject(name);
                ItemDrop = ItemPrefab.AddComponent<ItemDrop>();
                ItemDrop.m_itemData.m_shared = basePrefab.GetComponent<ItemDrop>().m_itemData.m_shared.Clone();
            }
        }
    }

    public class CustomStatusEffect
    {
        public readonly StatusEffect StatusEffect;

        public CustomStatusEffect(StatusEffect statusEffect, bool fixReference) => StatusEffect = statusEffect;
    }
}
