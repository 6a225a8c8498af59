using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One weapon icon in the HUD; the highlighted one (the weapon in hand) is drawn fully opaque.
/// </summary>
public class UIWeapon : MonoBehaviour
{
    public Image icon;

    public Color normalColour = new Color(1f, 1f, 1f, 0.4f);

    public Color highlightColour = Color.white;

    public void Setup(Sprite weaponIcon, bool highlight)
    {
        icon.sprite = weaponIcon;
        icon.color = highlight ? highlightColour : normalColour;
        gameObject.SetActive(true);
    }
}
