using System;
using System.Collections.Generic;
using System.Linq;
using Stitcher;
using Stitcher.Meta;
using UnityEngine;

/// <summary>
/// Attaches gear prefabs to a character, either stitched onto the skinned rig or parented to head,
/// torso or feet bones, keeping at most one Gear per slot.
/// </summary>
public class CharacterGearHandler : MonoBehaviour
{
    [SerializeField] 
    public Transform m_transformHead = null;
    [SerializeField] 
    public Transform m_transformTorso = null;
    [SerializeField] 
    public Transform m_transformFootLeft = null;
    [SerializeField] 
    public Transform m_transformFootRight = null;
    [SerializeField] 
    private bool m_loadGearOnStart = false;

    private TransformCatalog m_catalog = null;
    private Dictionary<Gear.GearType, Gear> m_gearObjects = new Dictionary<Gear.GearType, Gear>();
    private Action m_OnAttachedGearAction;
    private Player m_player;
    
    private void Awake()
    {
        Init();
        m_player = GetComponent<Player>();
    }

    void Start()
    {

    }

    public Dictionary<Gear.GearType, Gear> GetEquiped()
    {
        return m_gearObjects;
    }

	/// <summary>
	/// Builds the bone catalogue from the "Armature" child only once; repeated calls do nothing.
	/// </summary>
	public void Init()
    {
        if (m_catalog != null)
        {
            return;
        }
                
        m_catalog = new TransformCatalog(transform.FindChildRecursive("Armature"), TransformCatalog.RigType.Human);
    }

    public void AddOnAttachedGearAction(Action a)
    {
        m_OnAttachedGearAction += a;
    }

    public void UpdateAttachedGear()
    {
        if (m_OnAttachedGearAction != null) { m_OnAttachedGearAction.Invoke(); }
    }

    public Gear[] AttachGear(Gear prefab, bool lol = false)
    {
        return AttachGear(prefab, prefab.GearT, lol);
    }

    public Gear[] AttachGear(Gear prefab, Gear.GearType gearType, bool lol = false)
    {
        // When the slot named by the prefab's own type is taken, TORSO moves to ARMOR and HEAD to
        // HELMET so a second layer can be worn.
        if (m_gearObjects.ContainsKey(prefab.GearT))
        {
            if(gearType == Gear.GearType.TORSO)
                gearType = Gear.GearType.ARMOR;
            else if(gearType == Gear.GearType.HEAD)
                gearType = Gear.GearType.HELMET;
        }

        // If the resolved slot is also taken, nothing is attached and null is returned.
        if (m_gearObjects.ContainsKey(gearType))
        {
            return null;
        }

        List<Gear> returnGears = new List<Gear>();

        GameObject gear = Instantiate(prefab.gameObject);
        GameObject[] objects;
        var gearScript = gear.GetComponent<Gear>();
        returnGears.Add(gearScript);

        gearScript.Index = prefab.Index;
        
        // Skinned gear is stitched onto this rig and may yield several objects; other gear is
        // parented to a bone by slot.
        if (prefab.Equip == Gear.EquipType.SKINNED)
        {
           
            objects = Stitcher.Stitching.Stitcher.Stitch(gear, this.gameObject, m_catalog);
        }
        else
        {
            switch(gearType)
            {
                case Gear.GearType.HEAD:
                case Gear.GearType.HELMET:
                    gear.transform.SetParent(m_transformHead, false);
                    objects = new GameObject[] { gear };
                    break;
                case Gear.GearType.ARMOR:
                    gear.transform.SetParent(m_transformTorso, false);
                    objects = new GameObject[] { gear };
                    break;
                case Gear.GearType.FEET:
                    gear.transform.SetParent(m_transformFootLeft, false);
                    // Feet get a second instance for the right foot, mirrored by negating the x
                    // scale.
                    GameObject footRight = Instantiate(prefab.gameObject);
                    returnGears.Add(footRight.GetComponent<Gear>());

                    footRight.transform.SetParent(m_transformFootRight, false);
                    Vector3 s = footRight.transform.localScale;
                    s.x *= -1;
                    footRight.transform.localScale = s;

                    objects = new GameObject[] { gear, footRight };
                    gearScript.AddObject(footRight);
                    break;
                // Rigid gear for any other slot produces no objects to position or relayer.
                default:
                    objects = new GameObject[] { };
                    break;
            }
        }

        for (int i = 0; i < objects.Length; i++)
        {
            objects[i].transform.localPosition = Vector3.zero;
            // Offscreen updates and layer changes are only applied to the local player's own gear.
            if (Player.localPlayer == m_player)
            {
                // We don't need other players thinking everyone has realtime reflection probes.
                var skmrs = objects[i].GetComponentsInChildren<SkinnedMeshRenderer>();
                for (int lazyAssSkmrIterator = 0; lazyAssSkmrIterator < skmrs.Length; lazyAssSkmrIterator++)
                {
                    skmrs[lazyAssSkmrIterator].updateWhenOffscreen = true;
                }

                // Layers 25, 26 and 13 are chosen by slot; 22 is passed to SetLayerRecursively as
                // well.
                if(gearType == Gear.GearType.ARMOR || gearType == Gear.GearType.TORSO)
                    objects[i].SetLayerRecursively(25, 22);
                else if(gearType == Gear.GearType.HELMET || gearType == Gear.GearType.HEAD)
                    objects[i].SetLayerRecursively(26, 22);
                else
                    objects[i].SetLayerRecursively(13, 22); //We can still allow lighting space here.
            }
        }

        if (m_gearObjects.ContainsKey(gearType))
        {
            m_gearObjects[gearType] = gearScript;
        }
        else
        {
            m_gearObjects.Add(gearType, gearScript);
        }

        return returnGears.ToArray();        
    }

    /// <summary>
    /// Input is flat pairs of gear index and colour index; a trailing unpaired value is ignored,
    /// and negative values mean none.
    /// </summary>
    public Gear[] AttachGear(int[] gearIndicies)
    {
        if (gearIndicies.Length == 0)
        {
            return null;
        }

        List<Gear> gears = new List<Gear>();
        for (int i = 0; i < gearIndicies.Length; i += 2)
        {
            if (i >= gearIndicies.Length - 1)
                break;
            
            var gearIndex = gearIndicies[i];
            
            if (gearIndex >= 0)
            {
                GearDataEntry dataEntry = GearDatabase.Instance.GetDataEntry(gearIndex);
                // Slot remapping is repeated here so the type passed into AttachGear already names
                // the layered slot.
                if (!dataEntry.Equals(null))
                {
                    Gear.GearType gearType = dataEntry.m_gear.GearT;
                    if (m_gearObjects.ContainsKey(dataEntry.m_gear.GearT))
                    {
                        if(dataEntry.m_gear.GearT == Gear.GearType.TORSO)
                            gearType = Gear.GearType.ARMOR;
                        else if(dataEntry.m_gear.GearT == Gear.GearType.HEAD)
                            gearType = Gear.GearType.HELMET;
                    }

                    Gear[] attachedGearArray = AttachGear(dataEntry.m_gear, gearType);

                    if (attachedGearArray != null)
                    {
                        gears.AddRange(attachedGearArray);
                        if (gearIndicies[i + 1] >= 0)
                        {
                            // The colour is applied only to the first returned Gear; for feet the
                            // right foot is not passed here.
                            attachedGearArray[0].SetSharedMaterial(GearDatabase.Instance.GetMaterial(gearIndicies[i + 1]), gearIndicies[i + 1]);
                        }
                    }
                }
            }
        }

        // Attach listeners are notified once after the whole batch, not once per item.
        UpdateAttachedGear();

        return gears.ToArray();
    }
    
    public void RandomizeGear(int seed = 0)
    {
        RemoveAllGear();

        // A seed of 0 leaves the random state unchanged, so results are not reproducible.
        if (seed != 0)
            UnityEngine.Random.InitState(seed);
        
        var gearList = GearDatabase.Instance.GetGearList(Gear.GearType.HEAD);
        AttachGear(gearList[UnityEngine.Random.Range(0, gearList.Count)].m_gear);
        
        gearList = GearDatabase.Instance.GetGearList(Gear.GearType.TORSO);
        AttachGear(gearList[UnityEngine.Random.Range(0, gearList.Count)].m_gear);
        
        gearList = GearDatabase.Instance.GetGearList(Gear.GearType.LEGS);
        AttachGear(gearList[UnityEngine.Random.Range(0, gearList.Count)].m_gear);
        
        gearList = GearDatabase.Instance.GetGearList(Gear.GearType.FEET);
        AttachGear(gearList[UnityEngine.Random.Range(0, gearList.Count)].m_gear);
    }

    public void RemoveAllGear()
    {
        string[] gearTypes = Enum.GetNames( typeof( Gear.GearType ) );
        for (int i = 0; i < gearTypes.Length; i++)
        {
            // Casts positions to enum values, which assumes GearType values run from 0 with no
            // gaps.
            RemoveGear((Gear.GearType)i);
        }
    }

    public void RemoveGear(Gear.GearType gearType)
    {
        if (!m_gearObjects.ContainsKey(gearType))
        {
            return;
        }

        m_gearObjects[gearType].Remove();
        m_gearObjects.Remove(gearType);
        // Removing armour or helmet reactivates the objects of all remaining gear.
        if(gearType == Gear.GearType.ARMOR || gearType == Gear.GearType.HELMET)
        {
            foreach(var alteredGear in m_gearObjects)
            {
                alteredGear.Value.SetObjectsActive(true);
            }
        }
    }

    public void SetMaterialOnGear(Gear.GearType gearType, int colorIndex)
    {
        Gear gear = GetGearInstance(gearType);

        if (gear == null)
        {
            return;
        }

        Material mat = GearDatabase.Instance.GetMaterial(colorIndex);
        gear.SetSharedMaterial(mat, colorIndex);
    }

    public Gear GetGearInstance(Gear.GearType gearType)
    {
        if (!m_gearObjects.ContainsKey(gearType))
        {
            return null;
        }

        return m_gearObjects[gearType];
    }

    public int GetGearIndex(Gear.GearType gearType)
    {
        if (!m_gearObjects.ContainsKey(gearType))
        {
            return -1;
        }

        return m_gearObjects[gearType].Index;
    }

    public int GetGearColorIndex(Gear.GearType gearType)
    {
        if (!m_gearObjects.ContainsKey(gearType))
        {
            return -1;
        }

        return m_gearObjects[gearType].ColorIndex;
    }

    public int[] GetAllGearIndices()
    {
        // Two entries per GearType in enum order, with -1 for empty slots. This mirrors the pair
        // format read by AttachGear(int[]).
        int[] gearIndicies = new int[Enum.GetNames(typeof(Gear.GearType)).Length * 2];
        int gearEnumeration = 0;
        for (int i = 0; i < gearIndicies.Length; i+= 2)
        {
            gearIndicies[i] = GetGearIndex((Gear.GearType)gearEnumeration);
            gearIndicies[i + 1] = GetGearColorIndex((Gear.GearType)gearEnumeration);
            gearEnumeration++;
        }

        return gearIndicies;
    }

    /// <summary>
    /// Counts equipped pieces of the set; for example 2 matching pieces with requiredItems 3
    /// returns false.
    /// </summary>
    public bool IsSetBonusActive(Gear.SetBonus setType, int requiredItems)
    {
        int setCount = 0;

        foreach (var item in m_gearObjects.Values)
        {
            if (item.SetType == setType)
                setCount++;
        }

        return setCount >= requiredItems;
    }
}
