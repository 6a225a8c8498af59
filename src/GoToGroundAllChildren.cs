/*
 * Inspector button that runs DoGoToGround on each GoToGround found on this object and its
 * children.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class GoToGroundAllChildren : MonoBehaviour
{
    [Button]
    void Go()
    {
        var l = GetComponentsInChildren<GoToGround>();

        for (int i = 0; i < l.Length; i++)
        {
            l[i].DoGoToGround();
        }
    }
}
