using UnityEngine;

namespace Landfall.Network
{
    //Can be used to sync loot between atleast two clients, assuming the other client has loads the same dependencies
    public class LootTAG : MonoBehaviour
    {
        public bool DontRemove = false;

        Loot[] m_DecidedLoot;
        bool m_HasDecided = false;

        public LootPreset lootPreset;

        /// <summary>
        /// Before a decision each call rolls the preset again, so separate calls can differ; after
        /// one the same array is returned.
        /// </summary>
        public Loot[] GetLoot()
        {
            if(m_HasDecided)
            {
                return m_DecidedLoot;
            }
            return lootPreset.GetWeaponToSpawn();

        }

        public void DecideYou()
        {
            Decide();
        }
        /// <summary>
        /// Stores loot decided elsewhere so this instance returns the same items as the sender.
        /// </summary>
        public void GiveDecidedLoot(Loot[] loot)
        {
            m_HasDecided = true;
            m_DecidedLoot = loot;
        }
        void Decide()
        {
            m_DecidedLoot = lootPreset.GetWeaponToSpawn();
            m_HasDecided = true;
        }
    }
}
