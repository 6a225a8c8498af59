/*
 * Draws one marker per round point and shows red or blue flags for points each team has won. It
 * redraws whenever the point counter reports a change, and once at Start with empty arrays.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CA_ScoreboardRoundCounter : MonoBehaviour
{
    public GameObject playerItem;
    public int totalPoints = 0;
    void Start()
    {
        GM_PointCounter.instance.pointsChangedAction += Go;
        Go(new bool[] { }, new bool[] { });
    }
    public void Go(bool[] bluePoints, bool[] redPoints)
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so a
        // callback arriving after destruction returns early.
        if (this == null) return;
        for (int i = transform.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
        // Example: totalPoints = 5, red {true, false}, blue {} gives five markers, with only the
        // first showing Red.
        for (int i = 0; i < totalPoints; i++)
        {
            GameObject spawned = Instantiate<GameObject>(playerItem);
            spawned.transform.parent = transform;
            spawned.transform.localScale = Vector3.one;

            if (i < redPoints.Length)
            {
                if (redPoints[i])
                {
                    spawned.transform.Find("Red").gameObject.SetActive(true);
                }
            }
            if (i < bluePoints.Length)
            {
                if (bluePoints[i])
                {
                    spawned.transform.Find("Blue").gameObject.SetActive(true);
                }
            }
        }
    }
}
