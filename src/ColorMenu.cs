using UnityEngine;

/// <summary>
/// Colour picker for one outfit gear slot. AttachMenu opens it at a button for a gear type; a
/// colour picked in it goes onto that gear of the menu character and is saved.
/// </summary>
public class ColorMenu : MonoBehaviour
{
    public GameObject menu;

    private Gear.GearType m_GearType;

    public void AttachMenu(Transform target, Gear.GearType gearType)
    {
        m_GearType = gearType;
        menu.transform.SetParent(target, false);
        menu.transform.localPosition = Vector3.zero;
        menu.SetActive(true);
    }

    public void SelectColor(int colorIndex)
    {
        CharacterGearHandler gearHandler = transform.root.GetComponentInChildren<CharacterGearHandler>();
        gearHandler.SetMaterialOnGear(m_GearType, colorIndex);
        int[] gearIndices = gearHandler.GetAllGearIndices();
        GearDatabase.Instance.SaveLocalGear(gearIndices);
        PlayFabManager.SetDrip(gearIndices);
        menu.SetActive(false);
    }
}
