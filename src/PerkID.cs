//Perk ids (Perk.id) for PChar.HasPerk(int) and PerkDB.AcquirePerk(int).
public static class PerkID
{
	public const int toughLoneWolf = 6, cleverScoundrel = 7, TheBull = 301, CorsairsHubris = 304, Protector = 306;
}
