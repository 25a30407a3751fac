/*
 * Clears the text buffer on load and, once per session, checks perks and achievements, retrying
 * every 0.1 seconds until SteamStats reports active.
 */
using UnityEngine;
using Steamworks;

public class MenuLauncher : MonoBehaviour
{
	public static bool checkedPerksAndAchievements;

	void Awake()
	{
		LangText.CleanTextBuffer();
	}

	void Start()
	{
		if (!checkedPerksAndAchievements)
		{
			Invoke("CallCheckPerksAndAchievements", 0.01f);
		}
	}

	private void CallCheckPerksAndAchievements()
	{
		if (checkedPerksAndAchievements)
		{
			return;
		}
		if (SteamStats.active)
		{
			PerkDB.CheckPerksAndAchievements();
			checkedPerksAndAchievements = true;
		}
		else
		{
			Invoke("CallCheckPerksAndAchievements", 0.1f);
		}
	}
}
