using UnityEngine;
using Xunit;

// Perks live in Steam stats: with Steam refusing, the perk database never loads and its panel never opens.
public class PerkTests : GameTest
{
    [Fact]
    public void SteamRefusesSoPerksNeitherLoadNorOpen()
    {
        var holder = new GameObject("PerkHolder") { tag = "PerkHolder" };

        Assert.False(PerkDB.Open());
        Assert.False(PerkDB.OpenCrewMembers(null));
        Assert.Null(PerkDB.GetAllPerks());                          // nothing loaded, so nothing to unlock
        Assert.Equal(0, holder.transform.childCount);               // no perks panel was built
    }
}
