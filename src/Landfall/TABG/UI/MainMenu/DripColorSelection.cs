/*
 * Builds one button for each gear database color, once. Each Check shows the grid only when the
 * selected drip slot holds gear. When that gear is a head or helmet item, Check also hides the
 * colors banned for head gear. DripMenu calls Check after every slot change, so the grid follows
 * the current slot.
 */
using TMPro;
using UnityEngine;

namespace Landfall.TABG.UI.MainMenu
{
    public class DripColorSelection : MonoBehaviour
    {
        public GameObject prefab;

        public GameObject emptyText;
        
        public Transform gridParent;

        public DripMenu dripMenu;

        private GameObject[] m_spawnedColors;

        private void Awake()
        {
            SpawnGrid();
        }

        private void SpawnGrid()
        {
            Color[] colors = GearDatabase.Instance.Colors;
            // Indexed by color index, which is what the m_bannedHeadColors entries refer to.
            m_spawnedColors = new GameObject[colors.Length];

            for (int i = 0; i < colors.Length; i++)
            {
                DripColorButton button = Instantiate(prefab).GetComponent<DripColorButton>();
                GameObject go = button.Setup(colors[i], i);
                go.transform.SetParent(gridParent);
                m_spawnedColors[i] = go;
            }
        }

        private void OnEnable()
        {
            Check();
        }

        public void Check()
        {
            DripEquipSlot des = dripMenu.GetSelectedSlot();

            Gear g = null;
            // Unity's object-to-bool conversion treats a destroyed slot or gear as missing, just
            // like null.
            if (des && des.gear)
            {
                g = des.gear;
            }

            bool isNull = g == null;

            gridParent.gameObject.SetActive(!isNull);
            emptyText.SetActive(isNull);

            if (!isNull)
            {
                for (int i = 0; i < GearDatabase.Instance.m_bannedHeadColors.Length; i++)
                {
                    // Set on every check, so banned colors reappear when switching from a head or
                    // helmet slot to any other slot.
                    m_spawnedColors[GearDatabase.Instance.m_bannedHeadColors[i]].SetActive(g.GearT != Gear.GearType.HEAD && g.GearT != Gear.GearType.HELMET);
                }
            }
        }
}
}
