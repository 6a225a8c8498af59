/*
 * Go opens the color menu found under the root for this gear type. It attaches the menu to
 * targetToSend, or to otherTargetToSend when the parent FloatyButton reports isTooHighUp. Start
 * must run first to cache both components.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClothButton : MonoBehaviour
{
    public Transform targetToSend;
    public Transform otherTargetToSend;
    public Gear.GearType m_gearType;

    ColorMenu colorMenu;
    FloatyButton floaty;

    void Start()
    {
        floaty = GetComponentInParent<FloatyButton>();
        colorMenu = transform.root.GetComponentInChildren<ColorMenu>();
    }

    public void Go()
    {
        Transform target = targetToSend;
        if (floaty.isTooHighUp)
        {
            target = otherTargetToSend;
        }
        colorMenu.AttachMenu(target, m_gearType);
    }
}
