using UnityEngine;

/// <summary>
/// Colour picker for one outfit gear slot. AttachMenu opens it at a button for a gear type.
/// </summary>
public class ColorMenu : MonoBehaviour
{
    public GameObject menu;

    public void AttachMenu(Transform target, Gear.GearType gearType)
    {
        menu.transform.SetParent(target, false);
        menu.transform.localPosition = Vector3.zero;
        menu.SetActive(true);
    }
}
