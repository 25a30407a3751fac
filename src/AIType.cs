// Values of AICharacter.AIType (0: Normal, 1: Marauder, 2: Mercenary, 3: Sentinel, 4: Boss, 5: Guardian, 6: NPC, 7: Special Char).
public static class AIType
{
	/// <summary>
	/// Values must equal the numbers stored in AICharacter.AIType; no constant is declared for 2.
	/// </summary>
	public const int Neutral = 0, Marauder = 1, Sentry = 3, Boss = 4, Guardian = 5, MainCampaignScripted = 6;
}
