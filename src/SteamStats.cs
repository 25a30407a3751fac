/*
 * Asks Steam for the current user's stats and sets active once Steam reports success. Initialize
 * must be called before any code relies on the stats.
 */
using Steamworks;
using UnityEngine;

public class SteamStats
{
	public static void Initialize()
	{
		// The callback is kept in a static field so the registration stays referenced for the
		// lifetime of the class.
		SteamStats.m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(new Callback<UserStatsReceived_t>.DispatchDelegate(SteamStats.OnUserStatsReceived));
		SteamUserStats.RequestCurrentStats();
	}

	private static void OnUserStatsReceived(UserStatsReceived_t pCallback)
	{
		// On failure, active stays false and only a log line is written.
		if (pCallback.m_eResult != EResult.k_EResultOK)
		{
			Debug.Log("Failed to receive Stats.");
			return;
		}
		SteamStats.active = true;
	}

	public static bool active;

	protected static Callback<UserStatsReceived_t> m_UserStatsReceived;
}
