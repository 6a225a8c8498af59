/*
 * Holds one money balance behind the static instance and reports each change to every registered
 * callback; Buy deducts only when CanBuy passes, while MoneyChanged overwrites the balance
 * outright.
 */
using UnityEngine;

public class GM_Money : MonoBehaviour
{
    public static GM_Money instance;

    public int Money { get; private set; }
    public int EditorMoney = 100000;

    System.Action<int> MoneyUpdatedAction;

    internal void AddMoneyUpdatedAction(System.Action<int> moneyUpdated)
    {
        MoneyUpdatedAction += moneyUpdated;
        // Invoking the combined delegate calls all subscribers, so the new one gets the current
        // balance right away.
        MoneyUpdatedAction?.Invoke(Money);
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        if (!Landfall.Network.PhotonServerConnector.IsNetworkMatch)
        {
            // Outside a network match, the balance starts with EditorMoney added.
            Money += EditorMoney;
        }
        MoneyUpdatedAction?.Invoke(Money);
    }

    void OnEnable()
    {
        MoneyUpdatedAction?.Invoke(Money);
    }

    public bool CanBuy(int cost)
    {
        return cost <= Money;
    }

    public bool Buy(int cost)
    {
        if (CanBuy(cost))
        {
            Money -= cost;

            MoneyUpdatedAction?.Invoke(Money);

            return true;
        }
        return false;
    }

    public void MoneyChanged(int newMoney)
    {
        Money = newMoney;
        MoneyUpdatedAction?.Invoke(Money);
    }
}
