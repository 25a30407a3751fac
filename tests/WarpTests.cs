using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// Warping: on the galaxy map the player selects a sector in the warp drive's range and warps (the map's warp button):
// the warp effect plays where the ship was, and the game goes on in the selected sector.
public class WarpTests : GameTest
{
    [Fact]
    public void AWarpPlaysItsEffectAndLandsInTheSelectedSector()
    {
        SpaceShip ss = Scene1.Start(1);
        Assert.True(ss.stats.warpDistance > 0);                                     // the new game's warp engine
        Assert.True(ss.warpCooldown > 0f);
        // At 60 frames a second the cooldown in seconds times 60 is its length in frames, and 30
        // more give a margin: a 2-second cooldown waits 150 frames.
        Scene1.Frames((int)(ss.warpCooldown * 60f) + 30);                           // the drive cools down after the ship wakes
        Assert.True(ss.warpCooldown <= 0f);
        TSector start = GameData.data.GetCurrentSector();
        // The nearest sector other than the start, so the pick doesn't depend on the order of the
        // sector list.
        TSector next = GameData.data.sectors.Where(s => s != start).OrderBy(s => Vector2.Distance(s.posV2, start.posV2)).First();
        PChar.Char.showTutorial = false;                                            // tutorials turned off (the map's would pause the game)
        var map = GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>();
        map.ShowHideGalaxyMap();
        Scene1.Frames(1);
        map.SelectSector(next);
        CraftingTests.OpenInventory();                                              // the inventory, which counts what comes aboard
        ss.cs.StoreItem(3, 18, 1, 10);                                              // warp fuel: the energy doesn't cover the jump
        // Fuel held before the jump; the warp has to use some of it.
        int fuel = ss.cs.CheckCargoItemQuantity(3, 18, -1);
        map.Warp();
        Assert.False(map.active);
        Assert.True(ss.cs.CheckCargoItemQuantity(3, 18, -1) < fuel);
        Assert.NotNull(GameObject.Find("WarpEffect(Clone)"));                      // Effects/WarpEffect
        // Time for the effect and the scene reload before the sector is read.
        Scene1.Frames(120);
        Assert.Same(next, GameData.data.GetCurrentSector());
        Assert.Same(start, GameData.data.lastSector);
        Assert.Equal("Scene_1", SceneManager.GetActiveScene().name);
        Assert.Null(GameObject.FindGameObjectWithTag("Player"));                    // the scene reloaded
        Assert.Empty(PlayerLoop.exceptions);
    }
}
