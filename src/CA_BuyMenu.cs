/*
 * Toggles the buy menu panel, the first grandchild of this object, while tracking its state in the
 * static IsOpen flag. Nothing happens while chat is open.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class CA_BuyMenu : MonoBehaviour
{
    public static bool IsOpen = false;
    void Start()
    {

    }

    void Update()
    {
        // Because && binds tighter than ||, B opens or closes the menu, while Escape and M only
        // close it.
        if (Input.GetKeyDown(KeyCode.B) || Input.GetKeyDown(KeyCode.Escape) && IsOpen || Input.GetKeyDown(KeyCode.M) && IsOpen)
        {
            if (TABGChat.inChat == false)
            {
                if (IsOpen)
                {
                    IsOpen = false;
                    transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
                }
                else
                {
                    IsOpen = true;
                    transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                }
            }
        }
    }
}
