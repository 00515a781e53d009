// A plain stand-in for the game's classes, not the game: its rules cut to the plugin's needs.
using System.Collections.Generic;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
    public ItemData m_itemData = new();

    public class ItemData
    {
        public SharedData m_shared = new();
        public GameObject m_dropPrefab;
        public bool m_equipped;

        public enum ItemType
        {
            Material,
            Utility
        }

        public class SharedData
        {
            public ItemType m_itemType;
            public float m_weight;
            public int m_maxStackSize;
            public StatusEffect m_equipStatusEffect;

            public SharedData Clone() => (SharedData)MemberwiseClone();
        }
    }
}

public class StatusEffect : ScriptableObject
{
    public string m_name;
    public string m_tooltip;
    public Sprite m_icon;
}

public class Inventory
{
    private readonly List<ItemDrop.ItemData> m_inventory = new();

    public ItemDrop.ItemData AddItem(GameObject prefab)
    {
        ItemDrop.ItemData item = new ItemDrop.ItemData { m_shared = prefab.GetComponent<ItemDrop>().m_itemData.m_shared, m_dropPrefab = prefab };
        m_inventory.Add(item);
        return item;
    }

    public List<ItemDrop.ItemData> GetEquippedItems() => m_inventory.FindAll(item => item.m_equipped);
}

public class SEMan
{
    public static readonly int s_statusEffectWet = "Wet".GetHashCode();
    private readonly HashSet<int> m_statusEffects = new();

    public bool HaveStatusEffect(int nameHash) => m_statusEffects.Contains(nameHash);
    public void AddStatusEffect(int nameHash) => m_statusEffects.Add(nameHash);
    public bool RemoveStatusEffect(int nameHash, bool quiet) => m_statusEffects.Remove(nameHash);
}

public class Player : MonoBehaviour
{
    public static Player m_localPlayer;
    public Ship m_controlledShip;
    public Ship m_standingOnShip;
    public bool m_inRain;
    private readonly Inventory m_inventory = new();
    private readonly SEMan m_seman = new();

    public Inventory GetInventory() => m_inventory;
    public SEMan GetSEMan() => m_seman;
    public Ship GetControlledShip() => m_controlledShip;
    public Ship GetStandingOnShip() => m_standingOnShip;

    // Public for the host; the plugin patches it by name.
    public void UpdateEnvStatusEffects(float dt)
    {
        // Only rain is checked here and dt is ignored, whereas the game's update also weighs
        // shelter and other conditions before making the player wet.
        if (m_inRain)
        {
            m_seman.AddStatusEffect(SEMan.s_statusEffectWet);
        }
    }
}

public class Ship : MonoBehaviour
{
}

public class EnvMan : MonoBehaviour
{
    public Vector3 m_windDir;

    public Vector3 GetWindDir() => m_windDir;
}
