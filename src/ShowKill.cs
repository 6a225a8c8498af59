using UnityEngine;

public class ShowKill : MonoBehaviour
{
    /// <summary>
    /// Static, so the count is shared by every ShowKill, and any Start resets it to zero.
    /// </summary>
    public static int TotalKills = 0;
    // Start is called before the first frame update
    void Start()
    {
        TotalKills = 0;
    }

    public void GetKill()
    {
        TotalKills++;
        InventoryUI.KillFeedback.AddRekt(string.Format("YOU KILLED A TARGET DUMMY"), TotalKills);
    }
}
