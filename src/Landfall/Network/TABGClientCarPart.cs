/*
 * Holds the client-side record of one car part: its index in the server's part array, its name,
 * its health, and the Damagable it maps to. Health and the Damagable change only through the two
 * update methods.
 */
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Basic way of handling client vehicle parts
    /// </summary>
    public class TABGClientCarPart
    {
        /// <summary>
        /// Reference to the damageable this is the client version of
        /// </summary>
        public Damagable DamageObject { get; private set; }

        /// <summary>
        /// The name of the car part
        /// </summary>
        public string PartName { get; private set; }

        /// <summary>
        /// The integer index of this parts location in the array on the server
        /// </summary>
        public byte PartIndex { get; private set; }

        /// <summary>
        /// The current health of this part of the car
        /// </summary>
        public float PartHealth { get; private set; }


        #region Constructor
        /// <summary>
        /// DamageObject stays null until UpdateDamagableObject is called.
        /// </summary>
        public TABGClientCarPart(byte index, float health, string name)
        {
            PartIndex = index;
            PartHealth = health;
            PartName = name;
        }
        #endregion

        #region Functions
        public void UpdatePartHealth(float newHealth)
        {
            // Overwrites the stored health with the given value and applies no range check.
            PartHealth = newHealth;
        }

        /// <summary>
        /// Update the damagable ref for this part when determined on the client
        /// </summary>
        /// <param name="d"></param>
        public void UpdateDamagableObject(Damagable d)
        {
            DamageObject = d;
        }
        #endregion
    }
}
