/*
 * Opens a radial grenade wheel once the grenade-slot key has been held for more than 0.25 seconds
 * while no interface is in use. During the hold, a static sensitivity multiplier fades from 1 to
 * 0. Each Update recomputes the hold state and calls Open or Close only when the open state
 * changes. It eases the canvas alpha, while interactivity and raycast blocking switch immediately.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class GrenadeWheel : MonoBehaviour
{
    /// <summary>
    /// Static so other code can read it. It is reset to 1 in Awake, at the start of each Update and
    /// on destroy, so it never stays lowered after the hold ends.
    /// </summary>
    public static float sensitivityMultiplier = 1f;

    public Transform wheelParent;

    public GameObject shardPrefab;

    List<GameObject> spawnedShards = new List<GameObject>();

    CanvasGroup canvasGroup;

    bool keyHeldIn;
    float startHoldingInTimeStamp;

    bool open;

    void Awake()
    {
        sensitivityMultiplier = 1f;

        canvasGroup = GetComponent<CanvasGroup>();
    }

    // Update is called once per frame
    void Update()
    {
        bool heldIn = TABGInput.PlayerActions.Instance.GrenadeSlot.IsPressed && !Player.usingInterface;
        bool shouldOpen = false;

        sensitivityMultiplier = 1;

        if (heldIn)
        {
            if (keyHeldIn)
            {
                float timeHeldDown = Time.realtimeSinceStartup - startHoldingInTimeStamp;

                if (timeHeldDown > 0.25f)
                    shouldOpen = true;

                // Worked example: held 0.15 seconds gives 1, 0.2 seconds gives 0.8, 0.25 seconds
                // gives 0.6, and 0.4 seconds or longer gives 0.
                sensitivityMultiplier = Mathf.Clamp01(1 - (timeHeldDown - 0.15f) * 4f);
            }
            else
            {
                // The first held frame only records the timestamp, so timing starts from the next
                // frame.
                startHoldingInTimeStamp = Time.realtimeSinceStartup;
            }
        }

        keyHeldIn = heldIn;

        if (shouldOpen != open)
        {
            open = shouldOpen;
            if (shouldOpen)
                Open();
            else
                Close();
        }

        canvasGroup.alpha = Mathf.Lerp(canvasGroup.alpha, open ? 1 : 0, Time.unscaledDeltaTime * 25);
        canvasGroup.interactable = open;
        canvasGroup.blocksRaycasts = open;
    }

    private void OnDestroy()
    {
        sensitivityMultiplier = 1f;
    }

    void Open()
    {
        // Removes shards from the previous opening so the wheel reflects the grenades carried now.
        for (int i = 0; i < spawnedShards.Count; i++)
        {
            Destroy(spawnedShards[i]);
        }
        spawnedShards.Clear();

        var stacks = Player.localPlayer.m_inventory.GetAllGrenadesInSlots();

        Debug.Log("Grenades: " + stacks.Length.ToString());

        for (int i = 0; i < stacks.Length; i++)
        {
            var shard = Instantiate(shardPrefab, wheelParent);
            shard.SetActive(true);

            // Each shard fills 1/n of the circle and is rotated by its index times 360/n. With 4
            // grenades, that gives quarter shards at 0, 90, 180 and 270 degrees. With no grenades,
            // no shards are made.
            shard.GetComponent<Image>().fillAmount = 1f / stacks.Length;
            shard.transform.localRotation = Quaternion.Euler(0, 0, i * (360f / stacks.Length));
            spawnedShards.Add(shard);
        }
    }

    /// <summary>
    /// Closing relies only on the alpha fade and the interactivity switch applied in Update.
    /// </summary>
    void Close()
    {

    }
}
