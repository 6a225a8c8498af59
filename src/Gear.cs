/*
 * Describes one wearable gear prefab and swaps its colour material. Awake gathers every Renderer
 * under the object and keeps the material in slot m_materialIndex of the first one as the default.
 * AddObject attaches extra objects, so their renderers are recoloured, hidden and destroyed
 * together with this one. SetSharedMaterial and SetDefaultMaterial write one material into that
 * same slot on every collected renderer and record which colour index is on, with -1 meaning the
 * default.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Gear : MonoBehaviour
{
    public enum GearType
    {
        HEAD,
        TORSO,
        LEGS,
        FEET,
        ARMOR,
        HELMET
    }

    public enum EquipType
    {
        BONE,
        SKINNED
    }

    public enum SetBonus
    {
        NONE,
        TRI_POLOSKI
    }

    public enum Cost
    {
        Low,
        Medium,
        High,
        DRIP
    }

    public EquipType Equip => this.m_equip;

    public GearType GearT { get => this.m_type; set => this.m_type = value; }

    public SetBonus SetType => this.m_setBonus;

    public bool IncludeInThriftShop { get => m_includeInThriftshop; set => this.m_includeInThriftshop = value; }

    public int Index { get => m_index; set => m_index = value; }
    public int ColorIndex => m_currentColorIndex;
    public bool HideIfArmor => this.m_hideIfArmor;
    public bool HideIfHelmet => this.m_hideIfHelmet;

    public string DisplayName
    {
        get
        {
            if (!string.IsNullOrEmpty(displayName))
                return displayName;
            return this.gameObject.name;
        }
    }

    [SerializeField]
    private EquipType m_equip;
    [SerializeField]
    private GearType m_type;
    [SerializeField]
    private SetBonus m_setBonus;
    [SerializeField]
    private int m_materialIndex;
    [SerializeField]
    private bool m_hideIfArmor;
    [SerializeField]
    private bool m_hideIfHelmet;
    [SerializeField]
    private bool m_includeInThriftshop;

    /// <summary>
    /// Both stay -1 until set: Index by the database's Init, and the colour by SetSharedMaterial;
    /// SetDefaultMaterial puts the colour back to -1.
    /// </summary>
    private int m_index = -1;
    private int m_currentColorIndex = -1;

    private Material m_defaultMaterial;
    private List<GameObject> m_additionalObjects = new List<GameObject>();
    private List<Renderer> m_renderers = new List<Renderer>();
    public Cost cost = Cost.Medium;

    public Vector3 previewOffset = Vector3.zero;
    public Vector3 previewScale = Vector3.one;

    [Space(20), Header("Store Data"), SerializeField]
    private string displayName;

    private void Awake()
    {
        this.m_renderers.AddRange(GetComponentsInChildren<Renderer>());
        // The default is read from the first renderer only. Every collected renderer must have a
        // slot at m_materialIndex, or the writes below throw IndexOutOfRangeException.
        this.m_defaultMaterial = this.m_renderers[0].sharedMaterials[m_materialIndex];
    }

    public void AddObject(GameObject obj)
    {
        this.m_additionalObjects.Add(obj);
        // Renderers added here are recoloured by later material calls, but they do not change the
        // stored default.
        this.m_renderers.AddRange(obj.GetComponentsInChildren<Renderer>());
    }

    public void SetDefaultMaterial()
    {
        if (this.m_defaultMaterial == null)
            return;
        for (int i = 0; i < this.m_renderers.Count; ++i)
        {
            // The sharedMaterials getter returns a copy of the array, so the changed array must be
            // assigned back for the swap to take effect.
            Material[] sharedMaterials = this.m_renderers[i].sharedMaterials;
            sharedMaterials[m_materialIndex] = this.m_defaultMaterial;
            this.m_renderers[i].sharedMaterials = sharedMaterials;
        }
        this.m_currentColorIndex = -1;
    }

    public void SetSharedMaterial(Material m, int index)
    {
        for (int i = 0; i < this.m_renderers.Count; ++i)
        {
            Material[] sharedMaterials = this.m_renderers[i].sharedMaterials;
            sharedMaterials[m_materialIndex] = m;
            this.m_renderers[i].sharedMaterials = sharedMaterials;
        }
        this.m_currentColorIndex = index;
    }

    public void Remove()
    {
        for (int i = 0; i < this.m_additionalObjects.Count; ++i)
        {
            // The attached extra objects are destroyed first, then this gear; Unity carries out
            // each Destroy at the end of the frame.
            GameObject.Destroy(this.m_additionalObjects[i]);
        }
        GameObject.Destroy(this.gameObject);
    }

    public void SetObjectsActive(bool active)
    {
        for (int i = 0; i < this.m_additionalObjects.Count; ++i)
        {
            m_additionalObjects[i].SetActive(active);
        }
        this.gameObject.SetActive(active);
    }
}
