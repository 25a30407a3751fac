/*
 * Describes a square block of sectors, size per side, with a sector density and a faction
 * presence. The quadrant at (2, 1) gets fixed density and faction values; every other quadrant
 * rolls a random density and builds its factions from it. Instances can pick a random sector
 * inside themselves and format their density as colored, localized text. The static
 * GetQuadrantCoordenates maps any sector coordinate, negative ones included, to the quadrant that
 * holds it.
 */
using UnityEngine;

[System.Serializable()]
public class Quadrant
{
    /// <summary>
    /// Sectors per quadrant side, shared by GenerateSectorPosition and GetQuadrantCoordenates so
    /// both use the same grid.
    /// </summary>
    const int size = 10;
    public int x, y;

    [Tooltip("Usually 0 to 100")]
    public int sectorDensity;
    public FactionPresence factions;

    public Quadrant(int newX, int newY)
    {
        x = newX;
        y = newY;

        // This quadrant will have predefined factions
        if(x == 2 && y == 1)
        {
            sectorDensity = 100;
            factions = new FactionPresence();
            factions.presence.Add(30);
            factions.presence.Add(30);
            factions.presence.Add(30);
            factions.presence.Add(13);
            factions.presence.Add(10);
            factions.presence.Add(0);
            factions.presence.Add(0);
            // Set by hand to the sum of the seven values above: 30+30+30+13+10+0+0 = 113.
            factions.totalPresence = 113;
        }
        else // Generate new density and factions
        {
            // The integer overload of Random.Range excludes its max, so density falls in 0..100
            // inclusive.
            sectorDensity = Random.Range(0, 101);
            factions = new FactionPresence(sectorDensity, this);
        }
    }

    public Coordenates GenerateSectorPosition()
    {
        // Offsets a random 0..9 by the quadrant origin; quadrant (2, 1) yields x in 20..29 and y
        // in 10..19.
        return new Coordenates(0, 0)
        {
            x = Random.Range(0, size) + (x * size),
            y = Random.Range(0, size) + (y * size)
        };
    }

    public string GetString()
    {
        string str = "Density: <size=12><b>" + GetSectorDensity() + "</b></size>";
        return str;
    }

    private string GetSectorDensity()
    {
        // Density is bucketed into bands of twenty, each with its own color and localized label.
        if (sectorDensity <= 0)
            return ColorSys.darkGray + Lang.Get(5, 87) + "</color>";
        if (sectorDensity >= 1 && sectorDensity <= 20)
            return ColorSys.mediumGray + Lang.Get(5, 88) + "</color>";
        if (sectorDensity >= 21 && sectorDensity <= 40)
            return ColorSys.gray + Lang.Get(5, 89) + "</color>";
        if (sectorDensity >= 41 && sectorDensity <= 60)
            return ColorSys.silver + Lang.Get(5, 90) + "</color>";
        if (sectorDensity >= 61 && sectorDensity <= 80)
            return ColorSys.infoPos2 + Lang.Get(5, 91) + "</color>";
        if (sectorDensity >= 81 && sectorDensity <= 100)
            return ColorSys.infoPos + Lang.Get(5, 92) + "</color>";
        if (sectorDensity >= 101)
            return ColorSys.cyan + Lang.Get(5, 93) + "</color>";

        return "ERROR";
    }

    public static Coordenates GetQuadrantCoordenates(int x, int y)
    {
        Coordenates coords = new Coordenates(0, 0);
        // Integer division truncates toward zero, so negatives are shifted to floor instead: x =
        // -1 gives 0/10-1 = -1, x = -10 gives -9/10-1 = -1, x = -11 gives -10/10-1 = -2.
        if (x >= 0)
            coords.x = x / size;
        else
            coords.x = ((x + 1) / size) - 1;

        if (y >= 0)
            coords.y = y / size;
        else
            coords.y = ((y + 1) / size) - 1;

        return coords;
    }
}
