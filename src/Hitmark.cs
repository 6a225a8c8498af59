/*
 * Shows hit markers for the local player by cycling through a fixed pool of marker objects. Once
 * this component's player is the local player, Init subscribes PlayHitmark to the player's hit
 * event. Each hit takes the next pool slot, stops any animation still running there and starts
 * DoHitmark. DoHitmark colours and scales the marker, can fill in a damage or target-health
 * number, and keeps the marker over the hit's screen position for a short time.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One pool slot: the marker's rect and the coroutine currently animating it, kept so the coroutine
/// can be stopped when the slot is reused.
/// </summary>
[System.Serializable]
public class HitmarkInstance
{
    public RectTransform trans;
    public Coroutine cor;
}

public class Hitmark : MonoBehaviour
{
    public HitmarkInstance[] markObject;
    private int currentMarkID = 0;
    private int currentMarkHSID;
    private Camera cam;
    private Player player;
    private bool inited = false;
    internal bool showDmgNumbers = false;
    internal bool showTargetHP = false;

    public Color hsColor;

    private void Init()
    {
        if (inited)
        {
            return;
        }
        // The inited flag prevents a second subscription, which would show every hit twice.
        cam = player.m_playerCamera.GetComponent<Camera>();
        transform.root.GetComponentInChildren<Player2dSFX>().hitmarkAction += new System.Action<Vector3, float, float, Damagable, float, StatusEffect>(this.PlayHitmark);
        inited = true;
    }

    private void Start()
    {
        player = transform.root.GetComponent<Player>();
    }

    private void Update()
    {
        if (Player.localPlayer)
        {
            if (player == Player.localPlayer)
            {
                if (!inited)
                {
                    Init();
                }
            }
        }
    }

    public void PlayHitmark(Vector3 pos, float dmg, float multiplier, Damagable damagable, float healing, StatusEffect statusEffect = null)
    {
        dmg = dmg * multiplier;

        // The index advances before use, so with three slots the hits use slots 1, 2, 0, 1 in
        // turn. A slot that is still animating is restarted.
        currentMarkID++;
        if (currentMarkID >= markObject.Length)
        {
            currentMarkID = 0;
        }
        if (markObject[currentMarkID].cor != null)
        {
            StopCoroutine(markObject[currentMarkID].cor);
        }
        markObject[currentMarkID].cor = StartCoroutine(DoHitmark(markObject[currentMarkID].trans, "HitmarkAnim", pos, dmg, multiplier, damagable, statusEffect));
    }

    IEnumerator DoHitmark(RectTransform t, string anim, Vector3 pos, float dmg, float multiplier, Damagable dam, StatusEffect statusEffect = null)
    {
        float xScale = 1f;
        float yScale = 1f;
        Color color = Color.white;

        if (multiplier > 1f)
        {
            color = hsColor;
            yScale = 1.8f;
            xScale = 1.2f;
        }
        // A status effect colour other than black overrides the headshot look; black stands for no
        // colour.
        if (statusEffect != null && statusEffect.effectColor != Color.black)
        {
            color = statusEffect.effectColor;
            yScale = 0.6f;
            xScale = 0.4f;
        }
        t.transform.localScale = Vector3.one * yScale;
        Image[] images = t.GetComponentsInChildren<Image>(true);
        for (int j = 0; j < images.Length; j++)
        {
            images[j].color = color;
            images[j].transform.localScale = new Vector3(1, xScale, 1);
        }
        TextMeshPro parentTxt = t.GetComponentInChildren<TextMeshPro>(true);
        if (parentTxt)
        {
            parentTxt.color = color;
        }
        t.GetComponent<Animator>().Play(anim, 0, 0);
        // Replaces the scale set above with one based on damage: 80 gives 2, 20 is clamped up to
        // 0.7, and 200 is clamped down to 3.
        t.transform.localScale = Vector3.one * Mathf.Clamp(dmg / 40f, 0.7f, 3f);
        float timer = 0f;
        t.gameObject.SetActive(true);
        if (showDmgNumbers || showTargetHP)
        {
            t.transform.GetChild(0).gameObject.SetActive(true);
            if (showDmgNumbers)
            {
                // Starting the timer at -0.1 keeps a marker with a number up for about 0.2 seconds
                // instead of 0.1. The target-health text is written afterwards, so it replaces the
                // damage text.
                timer = -0.1f;
                t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = (dmg * PlayerDeath.globalDmgMultiplier).ToString("F0");
            }
            if (showTargetHP && dam)
            {
                PlayerDeath playerDeath = dam.transform.root.GetComponent<PlayerDeath>();
                if (playerDeath)
                {
                    t.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = (playerDeath.health * playerDeath.GetComponent<Player>().stats.Health()).ToString("F0") + "%";
                    timer = -0.1f;
                }
            }
        }
        else
        {
            t.transform.GetChild(0).gameObject.SetActive(false);
        }

        while (timer < 0.1f)
        {
            timer += Time.deltaTime;
            // A point behind the camera has a z of zero or less, and its projected screen position
            // would be mirrored, so the marker is hidden.
            if (cam.transform.InverseTransformPoint(pos).z > 0)
            {
                t.position = cam.WorldToScreenPoint(pos);
                t.gameObject.SetActive(true);
            }
            else
            {
                t.position = cam.WorldToScreenPoint(pos);
                t.gameObject.SetActive(false);
            }
            yield return null;
        }
        t.gameObject.SetActive(false);
        yield break;
    }
}
