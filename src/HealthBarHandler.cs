/*
 * Animates a health bar toward the watched player's health with a damped spring, tints it red when
 * health drops, and shows downed and dead markers. In a network match the watched PlayerDeath is
 * the spectated player; otherwise it is the local player. Update looks it up again whenever it is
 * missing, and the main bar also looks it up again on each spectator change. FixedUpdate sets the
 * spring's target and velocity, and Update integrates that velocity into fillAmount. With
 * specificHP set and no PlayerDeath, hpToDistplay drives the bar instead.
 */
using Landfall.Network;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class HealthBarHandler : MonoBehaviour
{
    public TextMeshProUGUI healthText;
    [SerializeField]
    private bool m_IsMainHealth;
    private PlayerDeath death;
    private float targetPosition = 1f;
    private float targetTimerPosition = 1f;
    public Image bar;
    public Image barBG;
    public Image downedIMG;
    public GameObject deadObj;
    private float barVelocity;
    [HideInInspector]
    public bool specificHP;
    [HideInInspector]
    public bool displayDowned;
    [HideInInspector]
    public float hpToDistplay = 100f;
    [HideInInspector]
    public float timerToDisplay = 100f;
    private PhotonServerHandler m_NetworkManager;
    public Color redColor;
    public AnimationCurve colorCurve;
    public float colorVelocity;
    private Player player;

    // Start is called before the first frame update
    void Start()
    {
        if (!PhotonServerConnector.IsNetworkMatch)
        {
            return;
        }
        m_NetworkManager = PhotonServerHandler.instance;
        if (m_NetworkManager && m_IsMainHealth)
        {
            m_NetworkManager.AddOnSpectatorChangedAction(GetNewHealthHandler);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!death && !specificHP)
        {
            GetNewHealthHandler();
            return;
        }
        if (death)
        {
            displayDowned = death.isDown;
            if (death.dead)
            {
                if (deadObj && !deadObj.activeSelf)
                {
                    deadObj.SetActive(true);
                }
            }
            else if (deadObj && deadObj.activeSelf)
            {
                deadObj.SetActive(false);
            }
        }
        if (displayDowned)
        {
            // While the player is downed, colorVelocity is held between -1 and -0.7. This pulls
            // the colour evaluation down and keeps the bar tinted red.
            colorVelocity = Mathf.Clamp(colorVelocity, -1f, -0.7f);
            if (downedIMG && !downedIMG.enabled)
            {
                downedIMG.enabled = true;
            }
            if (deadObj && !deadObj.activeSelf)
            {
                deadObj.SetActive(true);
            }
        }
        else
        {
            if (downedIMG && downedIMG.enabled)
            {
                downedIMG.enabled = false;
            }
            if (deadObj && deadObj.activeSelf && !(death && death.dead))
            {
                deadObj.SetActive(false);
            }
        }
        bar.color = Color.Lerp(this.redColor, Color.white, this.colorCurve.Evaluate(bar.fillAmount) + this.colorVelocity);

        bar.fillAmount += barVelocity * 4 * Time.deltaTime;

        if (m_IsMainHealth)
        {
            // The background widens with the health bonus: healthAdd 0.5 gives an x scale of 1.5,
            // capped at 4.
            barBG.transform.localScale = new Vector3(1f + Mathf.Clamp(player.stats.healthAdd, 0, 3), 1, 1);
            if (healthText != null)
            {
                // Example: health 50 with healthAdd 0.5 and healthMultiplier 1 reads 75 / 150.
                healthText.text = (death.health * (player.stats.healthAdd + player.stats.healthMultiplier)).ToString("F0") + " / " + (100f * (player.stats.healthAdd + player.stats.healthMultiplier)).ToString("F0");
            }
        }

        // Image clamps fillAmount to the range 0 to 1, so an upward overshoot lands exactly on 1.
        // Reversing and damping the velocity there gives a small bounce.
        if (bar.fillAmount == 1f && barVelocity > 0.1f)
        {
            barVelocity *= -0.8f;
        }
    }

    void GetNewHealthHandler()
    {
        death = null;
        if (PhotonServerConnector.IsNetworkMatch && m_NetworkManager.IsSpectating && Player.spectatingPlayer)
        {
            death = Player.spectatingPlayer.transform.root.GetComponent<PlayerDeath>();
            player = death.GetComponent<Player>();
        }
        else if (Player.localPlayer)
        {
            death = Player.localPlayer.transform.root.GetComponent<PlayerDeath>();
            player = death.GetComponent<Player>();
        }
    }

    void FixedUpdate()
    {
        float tempTarget = this.targetPosition;
        float tempTimerTarget = this.targetTimerPosition;

        if (this.death)
        {
            tempTarget = this.death.health / 100f;
        }
        else if (this.specificHP)
        {
            tempTarget = this.hpToDistplay / 100f;
            tempTimerTarget = this.timerToDisplay / 100f;
        }
        if (targetPosition != tempTarget)
        {
			if (tempTarget < targetPosition)
			{
				// A drop in health sets colorVelocity to -1, which flashes the bar red. It then
				// decays by 0.9 each fixed step.
				colorVelocity = -1;
			}
        }
        targetPosition = tempTarget;
        targetTimerPosition = tempTimerTarget;
        // Trace from full health down to 50: velocity becomes (0.5 - 1) * 0.7 * 0.8 = -0.28, and
        // Update moves the fill by four times that per second. The 0.8 damping keeps the
        // oscillation short.
        barVelocity += (targetPosition - bar.fillAmount) * 0.7f;
        barVelocity *= 0.8f;
        colorVelocity *= 0.9f;
    }
}
