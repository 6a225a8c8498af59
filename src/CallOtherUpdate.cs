using UnityEngine;

/// <summary>
/// Calls UpdateMe on each FollowScale once per frame, in array order.
/// </summary>
public class CallOtherUpdate : MonoBehaviour
{
    public FollowScale[] follow;
    //  Update is called once per frame
    void Update()
    {
        for (int i = 0; i < follow.Length; i++)
        {
            follow[i].UpdateMe();
        }
    }
}
