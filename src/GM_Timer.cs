/*
 * Counts a timer down by frame time and writes the remainder as MM:SS to every listed text each
 * frame. SetTimer restarts the count from any value.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class GM_Timer : MonoBehaviour
{
    public List<TextMeshProUGUI> testsToUpdate = new List<TextMeshProUGUI>();

    public static GM_Timer instance;

    public float currentTimer = 0;
    public string displayTime;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    } 

    public void SetTimer(float timeToCount, string timeTAG)
    {
        Debug.LogError("Setting time: " + timeToCount + " Time: " + timeTAG);

        currentTimer = timeToCount;
    }

    // Update is called once per frame
    void Update()
    {
        if (currentTimer > 0)
        {
            currentTimer -= Time.deltaTime;

            // Seconds are rounded up before being split, so 61.2 left becomes 62, giving minutes 1
            // and seconds 2, shown as "01:02".
            int minutes = Mathf.CeilToInt(currentTimer) / 60;
            int seconds = Mathf.CeilToInt(currentTimer) % 60;

            displayTime = "";

            // Pads to two digits; 100 or more minutes shows three.
            if (minutes < 10)
                displayTime = "0";

            displayTime += minutes.ToString("F0");

            displayTime += ":";

            if (seconds < 10)
                displayTime += "0";

            displayTime += seconds.ToString("F0");
        }
        else
        {
            // A negative remainder is clamped to zero and shown as "00:00".
            currentTimer = 0;
            displayTime = "00:00";
        }

        // The texts are rewritten every frame, even when the timer is stopped.
        for (int i = 0; i < testsToUpdate.Count; i++)
        {
            testsToUpdate[i].text = displayTime;
        }
    }
}
