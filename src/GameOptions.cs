/*
 * Keeps game settings in static fields backed by Unity PlayerPrefs, with each flag stored as an
 * int where 1 means on. Validate loads every stored key once, applying defaults for missing keys.
 * Most getters call Validate first, so the first read triggers the load. Setters assign the field
 * and write its key immediately, so a change persists without a separate save step. The public
 * fields can also be read directly, without going through Validate.
 */
using UnityEngine;

public class GameOptions{
	public static int friendlyFire = 0; // 0 = off, 1 = on
	public static bool colorblindMode = false; // For rarity
	public static bool screenFade = false;
	/// <summary>
	/// Set at the end of Validate, so PlayerPrefs is read once per run and later calls return at
	/// once.
	/// </summary>
	private static bool loaded = false;
	private static bool autoSave;
	private static int autoSaveTime;
	private static bool floatingNumbers;
	/// <summary>
	/// Indexed by market type minus one. Only index 2 (type 3) is loaded and saved, under
	/// "marketOrder_Item".
	/// </summary>
	private static int[] marketOrder;
	private static bool[] showShipName;
	private static bool playAlarmSound = true;
	public static bool safeMusic;


	/// <summary>
	/// With no stored keys, screen fade, auto save, floating numbers, all ship names and the alarm
	/// default to on. Colorblind mode, friendly fire and safe music default to off, and the auto
	/// save time defaults to 4.
	/// </summary>
	static void Validate(){
		if(!loaded){
			friendlyFire = PlayerPrefs.GetInt("FriendlyFire", 0);
			colorblindMode = (PlayerPrefs.GetInt("ColorblindMode", 0) == 1);
			screenFade = (PlayerPrefs.GetInt("ScreenFade", 1) == 1);
			autoSave = (PlayerPrefs.GetInt("AutoSave", 1) == 1);
			autoSaveTime = PlayerPrefs.GetInt("AutoSaveTime", 4);
			floatingNumbers = (PlayerPrefs.GetInt("FloatingNumbers", 1) == 1);
			// The array is allocated fresh on load, so every entry except index 2 starts at 0.
			marketOrder = new int[4];
			marketOrder[2] = PlayerPrefs.GetInt("marketOrder_Item", 5);

			showShipName = new bool[3];
			showShipName[0] = (PlayerPrefs.GetInt("showFriendlyShipNames", 1) == 1);
			showShipName[1] = (PlayerPrefs.GetInt("showNeutralShipNames", 1) == 1);
			showShipName[2] = (PlayerPrefs.GetInt("showHostileShipNames", 1) == 1);
			playAlarmSound = (PlayerPrefs.GetInt("PlayAlarmSound", 1) == 1);
			safeMusic = (PlayerPrefs.GetInt("SafeMusic", 0) == 1);
			loaded = true;
		}
	}

	/// <summary>
	/// Returns a gray-bracketed tier tag such as "[T3] " for rarity 3 in colorblind mode. Otherwise
	/// it returns an empty string, so prepending it leaves the text unchanged.
	/// </summary>
	public static string GetColorblindTier(int rarity){
		if(colorblindMode){
			return "<color=#676767>[</color>T"+rarity+"<color=#676767>]</color> ";
		}
		return "";
	}

	/// <summary>
	/// Any mode outside 0 to 2 matches no branch and returns an empty string.
	/// </summary>
	public static string GetGameMode(int mode){
		string s = string.Empty;
		if(mode == 0)
			s = Lang.Get(0, 375);
		if(mode == 1)
			s = Lang.Get(0, 279);
		if(mode == 2)
			s = Lang.Get(0, 373);

		return s;
	}

	/// <summary>
	/// Returns false whenever the player lacks the loot warning. Otherwise it returns true for
	/// every item of type 4, and for type 3 only when the ID is 24.
	/// </summary>
	public static bool PlayLootWarningSound(int itemType, int itemID){
		if(!PChar.HasLootSoundWarning())
			return false;

		return (itemType == 4 || (itemType == 3 && (itemID == 24)));
	}

	public static bool GetFloatingNumbers(){
		Validate();
		return floatingNumbers;
	}

	public static int GetMarketOrder(int type){
		Validate();
		// Type is 1-based: type 1 reads index 0 and type 3 reads index 2.
		return marketOrder[type-1];
	}

	public static void IncreaseMarketOrder(int type){
		Validate();
		int idx = type-1;
		int val = marketOrder[idx];
		val++;
		// Only type 3 wraps around: 8 increments to 9 and resets to 0, so it cycles through 0 to
		// 8. Other types keep growing.
		if(type == 3 && val > 8){
			val = 0;
		}
			
		marketOrder[idx] = val;

		SaveMarketOrders();
	}

	static void SaveMarketOrders(){
		PlayerPrefs.SetInt("marketOrder_Item", marketOrder[2]);
	}

	public static bool AutoSave(){
		Validate();
		// Permadeath overrides the stored setting, and GameData.data must be non-null here.
		if(GameData.data.permadeath)
			return false;
		
		return autoSave;
	}

	public static int AutoSaveTime(){
		Validate();
		return autoSaveTime;
	}

	public static int AutoSaveTimeInSeconds(){
		Validate();
		// Converts minutes to seconds, so the default of 4 gives 240.
		return autoSaveTime * 60;
	}

	public static void SetAutoSave(bool mode){
		autoSave = mode;
		PlayerPrefs.SetInt("AutoSave", mode ? 1 : 0);
	}

	public static void SetAutoSaveTime(int newTime){
		autoSaveTime = newTime;
		// Values below 1 are clamped, so 0 or -5 are stored as 1 minute. GameManager then receives
		// 60 seconds.
		if(autoSaveTime < 1){
			autoSaveTime = 1;
		}
		PlayerPrefs.SetInt("AutoSaveTime", autoSaveTime);
		GameManager.AdjustAutoSaveTime(AutoSaveTimeInSeconds());
	}

	public static void SetFriendlyFire(bool mode){
		friendlyFire = (mode) ? 1 : 0;
		PlayerPrefs.SetInt("FriendlyFire", friendlyFire);
	}

	public static void SetColorblind(bool mode){
		colorblindMode = mode;
		PlayerPrefs.SetInt("ColorblindMode", (mode) ? 1 : 0);
	}

	public static void SetScreenFade(bool mode){
		screenFade = mode;
		PlayerPrefs.SetInt("ScreenFade", (mode) ? 1 : 0);
	}

	public static void SetFloatingNumbers(bool mode){
		floatingNumbers = mode;
		PlayerPrefs.SetInt("FloatingNumbers", (mode) ? 1 : 0);
	}

	// 0 - Friendly
	// 1 - Neutral
	// 2 - Hostile
	public static bool ShowShipName(int mode){
		Validate();
		return showShipName[mode];
	}

	public static void SetShowFriendlyNames(bool mode){
		showShipName[0] = mode;
		PlayerPrefs.SetInt("showFriendlyShipNames", (mode) ? 1 : 0);
	}
	public static void SetShowNeutralNames(bool mode){
		showShipName[1] = mode;
		PlayerPrefs.SetInt("showNeutralShipNames", (mode) ? 1 : 0);
	}
	public static void SetShowHostileNames(bool mode){
		showShipName[2] = mode;
		PlayerPrefs.SetInt("showHostileShipNames", (mode) ? 1 : 0);
	}

	public static bool GetAlarmSound(){
		Validate();
		return playAlarmSound;
	}

	public static void SetAlarmSound(bool mode){
		playAlarmSound = mode;
		PlayerPrefs.SetInt("PlayAlarmSound", (mode) ? 1 : 0);
	}

	public static void SetSafeMusic(bool mode){
		safeMusic = mode;
		PlayerPrefs.SetInt("SafeMusic", (mode) ? 1 : 0);
	}
}
