// Stand-in for Steamworks.NET (Steamworks): SteamUser. The local user comes from the settings; an
// auth session ticket is bytes made for the call (the user's id, the ticket's handle and random
// bytes), answered by a GetAuthSessionTicketResponse_t callback.
using System;
using System.Security.Cryptography;

namespace Steamworks
{
    public static class SteamUser
    {
        private const int TicketLength = 234;

        private static uint s_lastTicket;

        public static CSteamID GetSteamID()
        {
            return SteamAPI.LocalUser;
        }

        /// <summary>
        /// Writes a ticket into pTicket and returns its handle. A buffer shorter than the ticket
        /// gets the invalid handle 0 and a length of 0, as in the Steam API.
        /// </summary>
        public static HAuthTicket GetAuthSessionTicket(byte[] pTicket, int cbMaxTicket, out uint pcbTicket)
        {
            CSteamID user = SteamAPI.LocalUser;
            if (pTicket == null || cbMaxTicket < TicketLength || pTicket.Length < TicketLength)
            {
                pcbTicket = 0;
                return new HAuthTicket(0);
            }

            s_lastTicket++;
            HAuthTicket ticket = new HAuthTicket(s_lastTicket);
            BitConverter.GetBytes(user.m_SteamID).CopyTo(pTicket, 0);
            BitConverter.GetBytes(ticket.m_HAuthTicket).CopyTo(pTicket, sizeof(ulong));
            int header = sizeof(ulong) + sizeof(uint);
            RandomNumberGenerator.Fill(new Span<byte>(pTicket, header, TicketLength - header));
            pcbTicket = TicketLength;

            SteamDispatch.Post(new GetAuthSessionTicketResponse_t
            {
                m_hAuthTicket = ticket,
                m_eResult = EResult.k_EResultOK
            });
            return ticket;
        }

        /// <summary>Nothing validates tickets in the stand-in, so a cancelled ticket needs no bookkeeping.</summary>
        public static void CancelAuthTicket(HAuthTicket hAuthTicket)
        {
            SteamAPI.RequireInit();
        }
    }
}
