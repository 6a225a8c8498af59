/*
 * Holds the client-side record of one vehicle seat: its network index, name, driver flag, Seat
 * component and current occupant. The occupant changes only through SetOccupant and EjectOccupant,
 * and UpdateSeatReference binds a Seat component after construction.
 */
using System.Linq;
using UnityEngine;

namespace Landfall.Network
{
    /// <summary>
    /// Basic structure for a seat when accessing on the client
    /// </summary>
    public class TABGClientSeat
    {
        /// <summary>
        ///  Is this seat a driver seat
        /// </summary>
        public bool DriverSeat { get; private set; }

        /// <summary>
        /// The integer index of this seat in this vehicle
        /// </summary>
        public int NetworkIndex { get; private set; }

        /// <summary>
        /// The player currently in this seat if any
        /// </summary>
        public TABGPlayerClient Occupant { get; private set; }

        /// <summary>
        /// The name of the seat in the vehicle
        /// </summary>
        public string SeatName { get; private set; }

        /// <summary>
        /// Reference to the seat client side
        /// </summary>
        public Seat SeatReference { get; private set; }

        #region Constructor

        /// <summary>
        /// Create a new seat for the given car
        /// </summary>
        /// <param name="s"></param>
        /// <param name="index"></param>
        /// <param name="seatName"></param>
        /// <param name="driverSeat"></param>
        public TABGClientSeat(Seat s, int index, string seatName, bool driverSeat)
        {
            // The Seat passed here keeps its own network index; only UpdateSeatReference copies
            // this record's index onto a Seat.
            SeatReference = s;
            NetworkIndex = index;
            SeatName = seatName;
            DriverSeat = driverSeat;
        }

        #endregion

        #region Functions
        /// <summary>
        /// Remove the player from the seat
        /// </summary>
        public void EjectOccupant()
        {
            Occupant = null;
        }


        /// <summary>
        /// Update the new Occupant
        /// </summary>
        /// <param name="c"></param>
        public void SetOccupant(TABGPlayerClient c)
        {
            // Replaces any current occupant without clearing it first; EjectOccupant sets it back
            // to null.
            Occupant = c;
        }

        /// <summary>
        /// Set the seat index then update the seat reference so it can have the same network index
        /// This is essentially a delayed constructor
        /// </summary>
        /// <param name="s"></param>
        public void UpdateSeatReference(Seat s)
        {
            // The index is pushed onto the Seat before it is stored. That keeps Seat.NetworkIndex
            // equal to this record's index, which PhotonServerHandler.ClientRequestSeat uses to
            // find the seat and name it to the server.
            s.SetNetworkIndex(NetworkIndex);
            SeatReference = s;
        }
        #endregion
    }
}
