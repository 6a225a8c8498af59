/*
 * Holds the catalogue of gear prefabs keyed by integer index, plus the colour materials and the
 * player's saved loadout. In the editor, Load scans the gear prefab folder, tags each prefab with
 * a type taken from its folder name and numbers the results from zero. At run time the Instance
 * getter loads the asset and Init copies each key into its Gear's Index. The loadout is stored
 * through ObscuredPrefs as comma-separated integers with the database version last, so a version
 * change throws old saves away.
 */
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

[CreateAssetMenu()]
public class GearDatabase : Sirenix.OdinInspector.SerializedScriptableObject
{
    public bool includeNewItems;
    private const string gearPath = "Assets/1 Prefabs/CharacterGear/";
    [SerializeField] int m_databaseVersion = 0;
    [SerializeField] private Dictionary<int, GearDataEntry> m_items;
    [SerializeField] private Material[] m_materials;
    [SerializeField] private Color[] m_colors;
    private List<Gear> m_availableItems;

    static GearDatabase instance;
    public static GearDatabase Instance
    {
        get
        {
            // The first access loads the asset named "Gear Database" from a Resources folder and
            // runs Init once.
            if (!instance)
            {
                instance = Resources.Load<GearDatabase>("Gear Database");
                instance.Init();
            }
            return instance;
        }
    }

    public int Version => m_databaseVersion;
    public int ItemCount => m_items.Count;
    public Color[] Colors => m_colors;

    public void Init()
    {
        if (this.m_items == null)
        {
            this.m_items = new Dictionary<int, GearDataEntry>();
        }
        foreach (KeyValuePair<int, GearDataEntry> i in m_items)
        {
            i.Value.m_gear.Index = i.Key;
        }
    }
    /// <summary>
    /// Premium and founder types share one list, and any other player type leaves the current list
    /// unchanged.
    /// </summary>
    public void InsertLegalItems(PlayerType pType)
    {
        AprilGearList gift = AprilGearList.Instance;
        switch (pType)
        {
            case PlayerType.TABG_FreePack:
                m_availableItems = gift.freeGear;
                Debug.Log("Normal!");
                break;
            case PlayerType.TABG_Premium_Pack:
                m_availableItems = gift.foundersGear;
                Debug.Log("Premium!");
                break;
            case PlayerType.TABG_Founders_Pack:
                m_availableItems = gift.foundersGear;
                Debug.Log("Founder!");
                break;
            default:
                break;
        }
    }

    public int[] m_bannedHeadColors = new int[0];

    public bool TryGetGearItemFromCatalog(CatalogItem catalogItem, out GearDataEntry gear)
    {
        // Linear scan: an entry matches when its prefab's name equals the PlayFab ItemId. With no
        // match, the out value is a default entry whose references are null.
        foreach (KeyValuePair<int, GearDataEntry> i in m_items)
        {
            if (i.Value.m_gear.gameObject.name == catalogItem.ItemId)
            {
                gear = i.Value;
                return true;
            }
        }

        gear = default(GearDataEntry);
        return false;
    }

    public bool TryGetGearItemFromItemInstance(ItemInstance itemInstance, out GearDataEntry gear)
    {
        return TryGetGearItemFromItemID(itemInstance.ItemId, out gear);
    }

    public bool TryGetGearItemFromItemID(string itemID, out GearDataEntry gear)
    {
        foreach (KeyValuePair<int, GearDataEntry> i in m_items)
        {
            if (i.Value.m_gear.gameObject.name == itemID)
            {
                gear = i.Value;
                return true;
            }
        }

        gear = default(GearDataEntry);
        return false;
    }

    public List<GearDataEntry> GetLegalGearList(Gear.GearType gearType)
    {
        // With no list chosen yet, the free-pack list is used. Every listed Gear needs an Index
        // set by Init, because the dictionary indexer throws KeyNotFoundException for a missing
        // key such as -1.
        if (m_availableItems == null)
            InsertLegalItems(PlayerType.TABG_FreePack);

        List<GearDataEntry> list = new List<GearDataEntry>();

        foreach (Gear i in m_availableItems)
            if (i.GearT == gearType)
                list.Add(m_items[i.Index]);

        return list;

    }

    public List<GearDataEntry> GetGearList(Gear.GearType gearType)
    {
        List<GearDataEntry> list = new List<GearDataEntry>();

        foreach (KeyValuePair<int, GearDataEntry> i in m_items)
            if (i.Value.m_gear.GearT == gearType)
                list.Add(i.Value);

        return list;
    }

    public GearDataEntry[] GetAllGearItems()
    {
        return m_items.Values.ToArray();
    }

    private static string GEAR_KEY = "PLAYER_GEAR";

    public void SaveLocalGear(int[] gearData)
    {
        // For example, [3, 7] with version 2 is saved as "3,7,2".
        string save = string.Empty;
        for (int i = 0; i < gearData.Length; i++)
            save += gearData[i].ToString() + ",";
        save += Instance.Version.ToString();
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString(GEAR_KEY, save);
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
    }

    public int[] LoadLocalGear()
    {
        if (!CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(GEAR_KEY))
        {
            return new int[0];
        }

        string[] split = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString(GEAR_KEY).Split(',');

        // A version mismatch deletes the saved key and returns an empty array, the same result as
        // having no save.
        string version = split[split.Length - 1];
        string currentVersion = Instance.Version.ToString();

        if (version != currentVersion)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteKey(GEAR_KEY);
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.Save();
            // The player's gear data is outdated.
            return new int[0];
        }

        // Every field except the version is parsed, so "3,7,2" gives [3, 7]; a field that fails to
        // parse stays 0.
        int[] data = new int[split.Length - 1];
        for (int i = 0; i < data.Length; i++)
        {
            int value;
            if (int.TryParse(split[i], out value))
            {
                data[i] = value;
            }
        }
        return data;
    }

    public List<Gear> Load()
    {
        // The dictionary is rebuilt from scratch, with each prefab's position in the scan used as
        // both key and entry index. Keys run 0..n-1 and shift if the folder contents change.
        m_items = new Dictionary<int, GearDataEntry>();
        List<Gear> allGear = GetAllGear(gearPath);
        for (int i = 0; i < allGear.Count; i++)
        {
            GearDataEntry data = new GearDataEntry(allGear[i].gameObject, i);
            this.m_items.Add(i, data);
        }
        return allGear;
    }

    public List<Gear> GetAllGear(string dir)
    {
        List<Gear> gear = PrefabLoader.LoadAllPrefabsOfType<Gear>(dir);

        // Prefabs directly in dir keep their type. Each level of recursion overwrites the type of
        // gear from its subfolders, so the outermost subfolder below the starting folder decides.
        string[] subDirs = Directory.GetDirectories(dir);
        for (int i = 0; i < subDirs.Length; i++)
        {
            List<Gear> gearFromDir = GetAllGear(subDirs[i]);
            for (int j = 0; j < gearFromDir.Count; j++)
            {
                string[] splittedPath = subDirs[i].Split('/');
                string path = splittedPath[splittedPath.Length - 1].ToUpper();
                // Folders whose uppercased name contains NEW are skipped unless includeNewItems is
                // set. Otherwise NEW and backslashes are stripped, so a folder named HeadNew gives
                // HEAD. Enum.Parse throws if the rest is not a GearType name.
                if (!path.Contains("NEW") || includeNewItems)
                {
                    path = path.Replace("NEW", "");
                    path = path.Replace("\\", "");
                    Gear.GearType gearType = (Gear.GearType)System.Enum.Parse(typeof(Gear.GearType), path);
                    gearFromDir[j].GearT = gearType;
                    gear.Add(gearFromDir[j]);
                }
            }
        }
        return gear;
    }

    public GearDataEntry GetDataEntry(int index)
    {
        if (this.m_items.ContainsKey(index))
            return this.m_items[index];
        return default(GearDataEntry);
    }

    public Material GetMaterial(int index)
    {
        return m_materials[index];
    }

}
