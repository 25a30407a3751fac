// Stand-in for Steamworks.NET (namespace Steamworks): Steam is the game's licence and sign-in service and here it
// always refuses: SteamAPI.Init() is false, stats are never received, nothing is stored, no DLC, no purchase.
// There is no setting, flag or variable that changes this.
namespace Steamworks
{
    public enum EResult { k_EResultOK = 1, k_EResultFail = 2, k_EResultNoConnection = 3 }

    public partial struct AppId_t
    {
        public uint m_AppId;
        public AppId_t(uint value) { m_AppId = value; }
        public static readonly AppId_t Invalid = new AppId_t(0);
    }

    public partial struct CSteamID
    {
        public ulong m_SteamID;
        public CSteamID(ulong id) { m_SteamID = id; }
        public static readonly CSteamID Nil = new CSteamID(0);
    }

    public partial struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public static partial class SteamAPI
    {
        public static bool Init() { return false; }
        public static bool RestartAppIfNecessary(AppId_t unOwnAppID) { return false; }
        public static void RunCallbacks() { }
        public static void Shutdown() { }
    }

    public static partial class SteamUserStats
    {
        public static bool RequestCurrentStats() { return false; }
        public static bool GetStat(string pchName, out int pData) { pData = 0; return false; }
        public static bool GetStat(string pchName, out float pData) { pData = 0; return false; }
        public static bool SetStat(string pchName, int nData) { return false; }
        public static bool SetStat(string pchName, float fData) { return false; }
        public static bool GetAchievement(string pchName, out bool pbAchieved) { pbAchieved = false; return false; }
        public static bool SetAchievement(string pchName) { return false; }
        public static bool ClearAchievement(string pchName) { return false; }
        public static bool StoreStats() { return false; }
    }

    public static partial class SteamApps
    {
        public static bool BIsSubscribed() { return false; }
        public static bool BIsSubscribedApp(AppId_t appID) { return false; }
        public static bool BIsDlcInstalled(AppId_t appID) { return false; }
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
        readonly DispatchDelegate m_Func;
        Callback(DispatchDelegate func) { m_Func = func; }
        public static Callback<T> Create(DispatchDelegate func) { return new Callback<T>(func); }
        public void Unregister() { }
        public void Dispose() { }
    }
}
