/*
 * Holds the client-side state of one networked car: its seats, its damageable parts, and the
 * visual Car they are bound to. Seats are built once from the Seat array in the constructor.
 * Later, UpdateSeats matches seats by name. Parts are registered by byte index through InitPart
 * and are only linked to the Car's damageable objects when UpdateVisualCar runs. TakeDamage keeps
 * each stored health current either way, and forwards it to the damageable object when one is
 * linked.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Landfall.Network
{
    public class TABGCarClient
    {
        private TABGClientSeat[] m_Seats;
        private List<TABGClientCarPart> m_DamageParts;

        public int NumberOfSeats => m_Seats.Length;
        public Car CarReference { get; private set; }
        public int CarIndex { get; private set; }
        public int CarIdentifier { get; private set; }
        /// <summary>
        /// Static, so it is shared by every car. Each constructor overwrites it, and
        /// AssignDamageParts passes whichever action was set most recently.
        /// </summary>
        public static Action<int, byte, float> PartDamageAction { get; private set; }

        public TABGCarClient(Car c, Seat[] s, int i, int carID, Action<int, byte, float> a)
        {
            CarReference = c;
            CarIdentifier = carID;
            m_Seats = GetClientSeats(s);
            CarIndex = i;
            m_DamageParts = new List<TABGClientCarPart>();
            PartDamageAction = a;
        }

        private TABGClientSeat[] GetClientSeats(Seat[] s)
        {
            int seatLength = s.Length;
            var t = new TABGClientSeat[seatLength];
            for (int i = 0; i < seatLength; i++)
            {
                var seat = s[i];
                // The last argument records whether the seat has an input handler.
                t[i] = new TABGClientSeat(seat, seat.NetworkIndex, seat.name, seat.inputHandler != null);
            }
             
            return t;
        }

        /// <summary>
        /// Matches on the seat's NetworkIndex, not its position in the array. It returns null when
        /// nothing matches.
        /// </summary>
        public TABGClientSeat FindSeat(int index)
        {
            int seatLength = m_Seats.Length;
            for (int i = 0; i < seatLength; i++)
            {
                if (m_Seats[i].NetworkIndex == index)
                    return m_Seats[i];
            }
            return null;
        }

        /// <summary>
        /// Unlike FindSeat, this indexes the array by position and throws if the index is outside 0
        /// to NumberOfSeats - 1.
        /// </summary>
        public TABGClientSeat GetSeat(int index)
        {
            return m_Seats[index];
        }

        /// <summary>
        /// Matches each incoming Seat by name. A name with no stored match is logged and skipped,
        /// and the other seats are still updated.
        /// </summary>
        public void UpdateSeats(Seat[] s)
        {
            int seatLength = s.Length;
            for (int i = 0; i < seatLength; i++)
            {
                string seatName = s[i].name;
                var seat = FindSeat(seatName);
                if (seat == null)
                    Debug.LogError("Cant find seat with name: " + seatName + " When updating seat for car: ", CarReference);
                else
                    seat.UpdateSeatReference(s[i]);
            }
        }

        private TABGClientSeat FindSeat(string seatName)
        {
            int seatLength = m_Seats.Length;
            for (int i = 0; i < seatLength; i++)
            {
                if (m_Seats[i].SeatName == seatName)
                    return m_Seats[i];
            }
            return null;
        }

        /// <summary>
        /// Asks the current Car for a damageable object for every registered part. The part's
        /// index, health, name, the car index and the shared action are passed in, so each object
        /// starts from the part's stored health.
        /// </summary>
        private void AssignDamageParts()
        {
            int damagePartCount = m_DamageParts.Count;
            for (int i = 0; i < damagePartCount; i++)
            {
                var part = m_DamageParts[i];
                var damagable = CarReference.ApplyNetworkDamagable(part.PartIndex, part.PartHealth, part.PartName, CarIndex, PartDamageAction);
                if (damagable == null)
                    Debug.LogError("Cant find carPart with Name: " + part.PartName);
                // This runs even when the lookup fails, so the part can hold a null object.
                // TakeDamage checks for that case.
                part.UpdateDamagableObject(damagable);
            }
        }


        /// <summary>
        /// The index is assigned before the parts are bound, so the new Car has its index in place
        /// when the parts are attached.
        /// </summary>
        public void UpdateVisualCar(Car c)
        {
            CarReference = c;
            CarReference.AssignIndex(CarIndex);
            AssignDamageParts();
        }

        public void InitPart(byte partIndex, float partHealth, string partName)
        {
            var part = new TABGClientCarPart(partIndex, partHealth, partName);

            // Duplicate indices are rejected: the first registration is kept and the newly built
            // part is dropped.
            if (m_DamageParts.Find(p => p.PartIndex == partIndex) != null)
            {
                Debug.LogError("Part with index: " + partIndex + " Has already been inited..");
                return;
            }

            m_DamageParts.Add(part);
        }

        /// <summary>
        /// The stored health is updated even when no visual damageable object is linked yet. A
        /// later UpdateVisualCar then passes that value along when it binds the part.
        /// </summary>
        public void TakeDamage(byte partIndex, float newPartHealth)
        {
            var damagePart = m_DamageParts.Find(p => p.PartIndex == partIndex);
            if (damagePart == null)
            {
                Debug.LogError("Cant find car part with index: " + partIndex);
                return;
            }

            damagePart.UpdatePartHealth(newPartHealth);
            if (damagePart.DamageObject != null)
                damagePart.DamageObject.NetworkDamage(newPartHealth);
        }
    }
}
