/*
 * Keeps two team score arrays in which each true entry is one point, and reaches them through a
 * static instance. After every change it tells pointsChangedAction listeners and rewrites all
 * listed blue and red texts with the counts. SetPoints replaces both arrays, for example from a
 * synced state, while AddBlue and AddRed append a single point.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using TMPro;
using System.Collections.Generic;

public class GM_PointCounter : MonoBehaviour
{
    public Action<bool[], bool[]> pointsChangedAction;
    public List<TextMeshProUGUI> bluePointCounterTexts = new List<TextMeshProUGUI>();
    public List<TextMeshProUGUI> redPointCounterTexts = new List<TextMeshProUGUI>();
    public bool[] bluePoints;
    public bool[] redPoints;

    public static GM_PointCounter instance;


    public void AddBlue()
    {
        // Arrays have a fixed size, so a list copy grows the array by one true entry; [true,
        // false] becomes [true, false, true].
        List<bool> cached = new List<bool>();
        cached.AddRange(bluePoints);
        cached.Add(true);
        bluePoints = cached.ToArray();

        WasUpdates();
    }

    public void AddRed()
    {
        List<bool> cached = new List<bool>();
        cached.AddRange(redPoints);
        cached.Add(true);
        redPoints = cached.ToArray();

        WasUpdates();
    }

    public int GetBluePoints()
    {
        // Counts only true entries, so [true, false, true] scores 2.
        int score = 0;
        for (int i = 0; i < bluePoints.Length; i++)
        {
            if (bluePoints[i])
                score++;
        }
        return score;
    }

    public int GetRedPoints()
    {
        int score = 0;
        for (int i = 0; i < redPoints.Length; i++)
        {
            if (redPoints[i])
                score++;
        }
        return score;
    }

    public void SetPoints(bool[] newBlue, bool[] newRed)
    {
        bluePoints = newBlue;
        redPoints = newRed;
        WasUpdates();
    }

    void WasUpdates()
    {
        // Listeners get the raw arrays before the texts are refreshed.
        pointsChangedAction?.Invoke(bluePoints, redPoints);
        UpdateTexts();
    }

    void UpdateTexts()
    {
        for (int i = 0; i < bluePointCounterTexts.Count; i++)
        {
            // The count is recomputed for every text entry.
            bluePointCounterTexts[i].text = GetBluePoints().ToString();
        }

        for (int i = 0; i < redPointCounterTexts.Count; i++)
        {
            redPointCounterTexts[i].text = GetRedPoints().ToString();
        }
    }

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        // Clearing the instance on destroy lets callers' null checks see that no counter is
        // present.
        instance = null;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
