// Stand-in for Steamworks.NET (Steamworks): the id and handle types. A CSteamID packs the account id
// (bits 0-31), the instance (bits 32-51), the account type (bits 52-55) and the universe (bits
// 56-63), as the Steam client does.
using System;

namespace Steamworks
{
    public struct CSteamID : IEquatable<CSteamID>
    {
        internal const uint AccountInstanceMask = 0x000FFFFF;
        internal const uint WebInstance = 4;
        internal const uint ChatInstanceFlagLobby = (AccountInstanceMask + 1) >> 2;
        internal const uint ChatInstanceFlagMMSLobby = (AccountInstanceMask + 1) >> 3;

        internal const uint AccountTypeInvalid = 0;
        internal const uint AccountTypeIndividual = 1;
        internal const uint AccountTypeGameServer = 3;
        internal const uint AccountTypeClan = 7;
        internal const uint AccountTypeChat = 8;
        internal const uint AccountTypeMax = 11;

        internal const uint UniverseInvalid = 0;
        internal const uint UniversePublic = 1;
        internal const uint UniverseMax = 5;

        public ulong m_SteamID;

        public CSteamID(ulong ulSteamID)
        {
            m_SteamID = ulSteamID;
        }

        internal static CSteamID Make(uint accountId, uint instance, uint accountType, uint universe)
        {
            return new CSteamID(((ulong)universe << 56)
                | ((ulong)(accountType & 0xF) << 52)
                | ((ulong)(instance & AccountInstanceMask) << 32)
                | accountId);
        }

        internal uint AccountId
        {
            get { return (uint)(m_SteamID & 0xFFFFFFFFul); }
        }

        internal uint Instance
        {
            get { return (uint)((m_SteamID >> 32) & AccountInstanceMask); }
        }

        internal uint AccountType
        {
            get { return (uint)((m_SteamID >> 52) & 0xF); }
        }

        internal uint Universe
        {
            get { return (uint)(m_SteamID >> 56); }
        }

        public bool IsValid()
        {
            uint accountType = AccountType;
            if (accountType <= AccountTypeInvalid || accountType >= AccountTypeMax)
            {
                return false;
            }
            if (Universe <= UniverseInvalid || Universe >= UniverseMax)
            {
                return false;
            }
            if (accountType == AccountTypeIndividual && (AccountId == 0 || Instance > WebInstance))
            {
                return false;
            }
            if (accountType == AccountTypeClan && (AccountId == 0 || Instance != 0))
            {
                return false;
            }
            if (accountType == AccountTypeGameServer && AccountId == 0)
            {
                return false;
            }
            return true;
        }

        public bool IsLobby()
        {
            return AccountType == AccountTypeChat && (Instance & ChatInstanceFlagLobby) != 0;
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }

        public override bool Equals(object other)
        {
            return other is CSteamID && this == (CSteamID)other;
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public bool Equals(CSteamID other)
        {
            return m_SteamID == other.m_SteamID;
        }

        public static bool operator ==(CSteamID x, CSteamID y)
        {
            return x.m_SteamID == y.m_SteamID;
        }

        public static bool operator !=(CSteamID x, CSteamID y)
        {
            return !(x == y);
        }

        /// <summary>
        /// Only this direction exists in the stub. Steamworks.NET also has an explicit conversion
        /// from CSteamID back to ulong, so read m_SteamID here instead.
        /// </summary>
        public static explicit operator CSteamID(ulong value)
        {
            return new CSteamID(value);
        }
    }

    /// <summary>
    /// Unlike Steamworks.NET, the stub gives AppId_t no explicit conversions to or from uint and no
    /// Invalid value.
    /// </summary>
    public struct AppId_t : IEquatable<AppId_t>
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }

        public override string ToString()
        {
            return m_AppId.ToString();
        }

        public override bool Equals(object other)
        {
            return other is AppId_t && this == (AppId_t)other;
        }

        public override int GetHashCode()
        {
            return m_AppId.GetHashCode();
        }

        public bool Equals(AppId_t other)
        {
            return m_AppId == other.m_AppId;
        }

        public static bool operator ==(AppId_t x, AppId_t y)
        {
            return x.m_AppId == y.m_AppId;
        }

        public static bool operator !=(AppId_t x, AppId_t y)
        {
            return !(x == y);
        }
    }

    /// <summary>A game id: for a Steam app, the app id sits in the low 24 bits.</summary>
    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId & 0xFFFFFFul;
        }

        public AppId_t AppID()
        {
            return new AppId_t((uint)(m_GameID & 0xFFFFFFul));
        }

        public override string ToString()
        {
            return m_GameID.ToString();
        }
    }

    /// <summary>
    /// Steamworks.NET defines HAuthTicket.Invalid as handle 0, but this stub lacks it.
    /// GetAuthSessionTicket still returns handle 0 on failure.
    /// </summary>
    public struct HAuthTicket : IEquatable<HAuthTicket>
    {
        public uint m_HAuthTicket;

        public HAuthTicket(uint value)
        {
            m_HAuthTicket = value;
        }

        public override string ToString()
        {
            return m_HAuthTicket.ToString();
        }

        public override bool Equals(object other)
        {
            return other is HAuthTicket && this == (HAuthTicket)other;
        }

        public override int GetHashCode()
        {
            return m_HAuthTicket.GetHashCode();
        }

        public bool Equals(HAuthTicket other)
        {
            return m_HAuthTicket == other.m_HAuthTicket;
        }

        public static bool operator ==(HAuthTicket x, HAuthTicket y)
        {
            return x.m_HAuthTicket == y.m_HAuthTicket;
        }

        public static bool operator !=(HAuthTicket x, HAuthTicket y)
        {
            return !(x == y);
        }
    }

    /// <summary>
    /// Steamworks.NET gives SteamAPICall_t an Invalid value and equality operators. The stub has
    /// neither, so compare m_SteamAPICall directly.
    /// </summary>
    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }

        public override string ToString()
        {
            return m_SteamAPICall.ToString();
        }
    }
}
