/*
 * Each LateUpdate, keeps obj active only while the current menu state equals menuState.
 */
using UnityEngine;


public class GenericTransistion : MonoBehaviour
{
    public GameObject obj;

    public MenuState.TABGMenuState menuState;

    private void LateUpdate()
    {
        if(MenuState.CurrentMenuState == menuState)
        {
            obj.SetActive(true);
            return;
        }

        obj.SetActive(false);
    }
}
