/*
 * Builds kill feed entries by cloning the sourceItem template in place and filling each clone
 * through KillFeedItem.AddItem. Only the overload that takes two players creates entries; the
 * string overloads only log the line. In the editor, pressing H spawns a sample entry so the
 * layout can be checked.
 */
using UnityEngine;
using TMPro;
using Landfall.TABG;

namespace Landfall.Network
{
    public class KillFeedUI : MonoBehaviour
    {
        TextMeshProUGUI m_Text;
        TABGPlayerClient m_LocalPlayer;

        public GameObject sourceItem;
        public Sprite downSprite;
        public Sprite deadSprite;
        public Sprite cleanseSprite;
        public Sprite curseSprite;
        public Sprite blessingSprite;
        public Color selfColor;
        public Color friendlyColor;
        public Color enemyColor;
        public Color curseColor;
        public Color commonColor;
        public Color rareColor;
        public Color epicColor;
        public Color legendaryColor;
        public Color theForgottenOneColor;

        void Awake()
        {
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.H) && Application.isEditor)
            {
                // Clones keep the template's position, rotation and parent, so they land in the
                // same container. Each clone is activated explicitly.
                GameObject item = Instantiate(sourceItem, sourceItem.transform.position, sourceItem.transform.rotation, sourceItem.transform.parent);
                item.GetComponent<KillFeedItem>().AddItem("PlayerOne", "PlayerTwo", deadSprite, selfColor, enemyColor);
                item.SetActive(true);
            }
        }

        void Start()
        {
            PhotonServerHandler serverHandler = FindObjectOfType<PhotonServerHandler>();
            if (serverHandler)
            {
                // m_LocalPlayer stays null when the scene has no PhotonServerHandler.
                m_LocalPlayer = serverHandler.LocalPlayer;
            }
        }

        public void AddFeedObject(TABGPlayerClient attacker, TABGPlayerClient victim, int weaponIndex)
        {
            // An entry needs both players. If either is missing, the event is dropped without a
            // log.
            if (attacker == null || victim == null) return;

            string attackerName = attacker.PlayerName;
            string victimName = victim.PlayerName;

            // Names longer than 32 characters are cut to their first 32.
            if (attackerName.Length > 32) attackerName = attackerName.Substring(0, 32);
            if (victimName.Length > 32) victimName = victimName.Substring(0, 32);

            string weaponName = "";
            if (LootDatabase.Instance.HasDataEntry(weaponIndex))
            {
                weaponName = LootDatabase.Instance.GetDataEntry(weaponIndex).prefab.name;
            }

            // Colours come from each player's own Colour rather than the inspector colours, and
            // the icon is deadSprite for every entry.
            Color attackerColor = attacker.Colour;
            Color victimColor = victim.Colour;

            GameObject item = Instantiate(sourceItem, sourceItem.transform.position, sourceItem.transform.rotation, sourceItem.transform.parent);
            item.SetActive(true);
            item.GetComponent<KillFeedItem>().AddItem(attackerName, victimName, deadSprite, attackerColor, victimColor);
        }

        public void AddFeedObject(string textLine, int type)
        {
            Debug.Log("Adding killfeedObject: " + textLine);
        }

        public void AddFeedObject(string textLine)
        {
            Debug.Log("Adding killfeedObject: " + textLine);
        }
    }
}
