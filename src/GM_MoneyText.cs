/*
 * Writes the GM_Money balance as "$" plus the number into this object's TextMeshPro text on each
 * update.
 */
using UnityEngine;
using TMPro;

public class GM_MoneyText : MonoBehaviour
{
    void Start()
    {
        GM_Money.instance.AddMoneyUpdatedAction(MoneyUpdated);
    }

    void MoneyUpdated(int newMoney)
    {
        if (this == null) return;
        GetComponent<TextMeshProUGUI>().text = "$" + newMoney;
    }
}
