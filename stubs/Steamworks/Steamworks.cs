// Stand-in for Steamworks.NET (namespace Steamworks): Steam is the game's licence and sign-in service and here it
// always refuses: SteamAPI.Init() is false, stats are never received, nothing is stored, no DLC, no purchase.
// There is no setting, flag or variable that changes this.
namespace Steamworks
{
    public enum EResult { k_EResultOK = 1 }

    public partial struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static readonly AppId_t Invalid = new AppId_t(0);
    }

    public partial struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    public static partial class SteamAPI
    {
        public static bool Init() { return false; }
    }

    public static partial class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool GetStat(string pchName, out float pData) { pData = 0; return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool SetStat(string pchName, float fData) { return false; }
        public static bool SetAchievement(string pchName) { return false; }
        public static bool ClearAchievement(string pchName) { return false; }
        public static bool StoreStats() { return false; }
    }

    public static partial class SteamApps
    {
        /// <summary>No purchase: no date earlier than any the game compares with.</summary>
        public static uint GetEarliestPurchaseUnixTime(AppId_t nAppID) { return uint.MaxValue; }
    }

    public static partial class SteamUtils
    {
        public static AppId_t GetAppID() { return AppId_t.Invalid; }
    }

    /// <summary>A callback registration that never fires (Steam never answers).</summary>
    public sealed partial class Callback<T>
    {
        public delegate void DispatchDelegate(T param);
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(); }
    }
}
