/*
 * Shows a floating panel for the pickup the controlling player's InteractionHandler is pointing
 * at. CanPickup and CanNotPickup are subscribed to the handler's actions. The first fills in the
 * name, icon, ammo line and either blessing stats or review stars, and plays the panel in; the
 * second plays it out and clears the hovered pickup. LateUpdate eases a world anchor toward the
 * last hovered pickup, projects it through the player camera with SetPos, and springs the panel
 * height between 300 and 85.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PickupInfoObject : MonoBehaviour
{
    /// <summary>
    /// drag and spring both feed FRILerp for the panel's height motion.
    /// </summary>
    private float drag = 15f;

    private float spring = 15f;

    public Color starOff;

    public Color starOn;

    public Transform starParent;

    public RectTransform mainPanel;

    public TextMeshProUGUI nameText;

    public TextMeshProUGUI reviewText;

    public TextMeshProUGUI ammoText;

    public TextMeshProUGUI reviewerTest;

    public Image ammoIcon;

    public Image itemIcon;

    public InteractionHandler interaction;

    public Vector2 wp;

    public Vector2 lp;

    private int lastStar = -1;

    private float currentHeight;

    private float targetHeight;

    public float heightVel;

    private Player player;

    private RectTransform target;

    private CurveAnimation curve;

    private Pickup currentHoveredPickup;

    private Pickup lastHoveredPickup;

    private Pickup currentDisplayedPickup;

    private BlessingStatsHover stats;

    private Vector3 worldPos;

    private Vector3 vel;

    private void Start()
    {
        stats = GetComponentInChildren<BlessingStatsHover>();
        // Starting at 300, the non-blessing height, means the panel does not move in height on its
        // first show.
        currentHeight = 300f;
        targetHeight = currentHeight;
        player = interaction.GetComponent<Player>();
        // Only the player with control keeps the panel; any other copy destroys itself before
        // subscribing, so the handler never holds its callbacks.
        if (!player.m_hasControl)
        {
            Object.Destroy(base.gameObject);
            return;
        }

        // target is the first child's first child, and SetPos moves that rect rather than this
        // transform.
        target = base.transform.GetChild(0).GetChild(0).GetComponent<RectTransform>();
        interaction.canPickUpAction += CanPickup;
        interaction.canNotPickUpAction += CanNotPickup;
        curve = GetComponentInChildren<CurveAnimation>();
        // Called once at start so the panel begins in its played-out state with nothing hovered.
        CanNotPickup();
    }

    private void LateUpdate()
    {
        if (lastHoveredPickup)
        {
            // vel eases toward five times the remaining gap, so worldPos chases the pickup
            // smoothly. It keeps following the last pickup after hovering ends, so the panel plays
            // out from where it was.
            vel = Vector3.Lerp(vel, (lastHoveredPickup.transform.position - worldPos) * 5f, Time.deltaTime * 20f);
            worldPos += vel * Time.deltaTime;
        }

        // SetPos runs every frame, even before the first hover, when worldPos is still zero.
        SetPos();
        // 85 for a hovered blessing and 300 otherwise; once CanNotPickup clears the hover, the
        // target is 300 again.
        targetHeight = ((currentHoveredPickup != null && currentHoveredPickup.weaponType == Pickup.WeaponType.Blessing) ? 85 : 300);
        heightVel = FRILerp.Lerp(heightVel, (targetHeight - currentHeight) * spring, drag, true);
        currentHeight += heightVel * Time.deltaTime;
        mainPanel.localPosition = new Vector3(mainPanel.localPosition.x, currentHeight, mainPanel.localPosition.z);
    }

    private void CanPickup(Pickup pickup)
    {
        // Only the first hover after leaving plays the panel in and snaps the anchor, so moving
        // between pickups glides the panel instead of jumping it.
        if (currentHoveredPickup == null)
        {
            curve.PlayIn();
            worldPos = pickup.transform.position;
        }

        currentHoveredPickup = pickup;
        BlessingPickup component = currentHoveredPickup.GetComponent<BlessingPickup>();
        // Blessing pickups show their stats in place of the review text.
        if (component)
        {
            reviewText.gameObject.SetActive(value: false);
            stats.gameObject.SetActive(value: true);
            stats.ShowStats(component.currentBlessing);
        }
        else
        {
            stats.gameObject.SetActive(value: false);
            reviewText.gameObject.SetActive(value: true);
        }

        // Database icons are scaled evenly to 0.045, while the fallback pickup icon gets x 0.02.
        // The ammo line appears only for a Gun whose ammo type carries a Pickup.
        if (LootDatabase.Instance.GetDataEntry(currentHoveredPickup.m_itemIndex).weaponIcon != null)
        {
            itemIcon.sprite = LootDatabase.Instance.GetDataEntry(currentHoveredPickup.m_itemIndex).weaponIcon;
            itemIcon.transform.localScale = new Vector3(0.045f, 0.045f, 0.045f);
            Sprite sprite = null;
            string text = "";
            Gun component2 = currentHoveredPickup.GetComponent<Gun>();
            if (component2)
            {
                GameObject ammoType = component2.m_ammoType;
                if (ammoType)
                {
                    Pickup component3 = ammoType.GetComponent<Pickup>();
                    sprite = component3.icon;
                    // Produces text such as "USES " followed by the ammo item's name in upper
                    // case.
                    text = "USES " + component3.itemName.ToUpper();
                }
            }

            if (sprite)
            {
                ammoText.text = text;
                ammoIcon.sprite = sprite;
                ammoIcon.enabled = true;
            }
            else
            {
                ammoIcon.enabled = false;
                ammoText.text = "";
            }
        }
        else
        {
            itemIcon.sprite = currentHoveredPickup.icon;
            itemIcon.transform.localScale = new Vector3(0.02f, 0.045f, 0.045f);
            ammoText.text = "";
            ammoIcon.enabled = false;
        }

        // A pickup without a review shows three stars.
        float num = 3f;
        if (LootDatabase.Instance.GetDataEntry(currentHoveredPickup.m_itemIndex).review != null)
        {
            num = LootDatabase.Instance.GetDataEntry(currentHoveredPickup.m_itemIndex).review.score;
        }

        // With score 3.6, num2 is 4: stars 0 to 3 are on, and 4 minus 3.6 is 0.4, above 0.25, so
        // star 3's first child is shown. Scores of 3.9 or 4 show no such child. Every star needs
        // an Image and a child.
        int num2 = Mathf.CeilToInt(num);
        for (int i = 0; i < starParent.childCount; i++)
        {
            // Each star's child is hidden first, so a marker from an earlier hover cannot remain.
            starParent.GetChild(i).GetChild(0).gameObject.SetActive(value: false);
            starParent.GetChild(i).GetComponent<Image>().color = ((i >= num2) ? starOff : starOn);
            if (i == num2 - 1 && (float)num2 - num > 0.25f)
            {
                starParent.GetChild(i).GetChild(0).gameObject.SetActive(value: true);
            }
        }

        lastStar = num2;
        nameText.text = pickup.itemName;
        lastHoveredPickup = pickup;
        // Positions the panel immediately so it does not spend a frame at the old anchor.
        SetPos();
    }

    private void SetPos()
    {
        Vector3 vector = worldPos;
        // wp offsets the anchor in world space, upward by y and along the camera's right by x; lp
        // then shifts the projected point in screen pixels.
        vector += Vector3.up * wp.y + player.m_playerCamera.transform.right * wp.x;
        Vector3 position = player.m_playerCamera.GetComponent<Camera>().WorldToScreenPoint(vector);
        position += new Vector3(lp.x, lp.y, 0f);
        target.position = position;
    }

    private void CanNotPickup()
    {
        // PlayOut runs only when the animation is not already out, so repeated calls do not
        // restart it.
        if (curve.currentState != CurveAnimationUse.Out)
        {
            curve.PlayOut();
        }

        currentHoveredPickup = null;
    }
}
