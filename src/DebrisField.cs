/*
 * Holds the saved state of one debris field and rolls it at random when created: its type (normal
 * or special), level, size, a list of randomly indexed objects and a trap count. The constructor
 * clamps the level, picks the type, and then derives size, object count and traps from the sector.
 * DebrisFieldControl reads this state while running and sets discovered and scavenged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DebrisField
{
    [Tooltip("type 0 == normal, 1 == special (hidden)")]
    public int type;
    public int level;
    public int centerX, centerY;
    public bool discovered;
    public bool scavenged;
    public int size;
    public List<DebrisFieldObject> objects;
    public int traps;
    /// <summary>
    /// The link to the scene component is not saved with the data.
    /// </summary>
    [NonSerialized]
    public DebrisFieldControl debrisFieldControl;

    public bool special
    {
        get
        {
            return type == 1;
        }
    }

    public Vector3 posV3
    {
        get
        {
            return new Vector3(centerX, 0f, centerY);
        }
    }

    public DebrisField(Coordenates coords, int newLevel, TSector sector)
    {
        if (newLevel < 1)
            level = 1;
        else
            level = newLevel;
        DefineDebrisType(sector);

        this.centerX = coords.x;
        this.centerY = coords.y;

        // Ship graveyards add 40 instead of 15. Since the int Range max is exclusive, size is
        // 40..64 there and 15..39 elsewhere.
        int mod = sector.type == SectorType.ShipGraveyard ? 40 : 15;
        size = UnityEngine.Random.Range(0, 25) + mod;

        this.objects = new List<DebrisFieldObject>();
        // Example: a size of 40 gives 5 + 20 = 25 objects.
        var total = 5 + (size / 2);
        for (int i = 0; i < total; i++)
        {
            var obj = new DebrisFieldObject();
            this.objects.Add(obj);
        }

        this.traps = 0;
        // Each trap roll is a 3 in 10 chance, and each later roll needs a higher sector level (15,
        // 32, 50), so a graveyard holds 0 to 4 traps.
        if (sector.type == SectorType.ShipGraveyard)
        {
            if (UnityEngine.Random.Range(1, 11) <= 3)
            {
                this.traps++;
            }
            if (sector.level >= 15 && UnityEngine.Random.Range(1, 11) <= 3)
            {
                this.traps++;
            }
            if (sector.level >= 32 && UnityEngine.Random.Range(1, 11) <= 3)
            {
                this.traps++;
            }
            if (sector.level >= 50 && UnityEngine.Random.Range(1, 11) <= 3)
            {
                this.traps++;
            }
        }
    }

    void DefineDebrisType(TSector sector)
    {
        this.type = 0;
        // Starter sectors always give normal fields. Elsewhere there are two independent rolls,
        // 15% everywhere and a further 45% in graveyards, and either success makes the field
        // special.
        if (!sector.isStarterSector)
        {
            //BASE CHANCE
            if (UnityEngine.Random.Range(1, 101) <= 15)
            {
                this.type = 1;
            }

            //SHIP GRAVEYARD
            if (sector.type == SectorType.ShipGraveyard && UnityEngine.Random.Range(1, 101) <= 45)
            {
                this.type = 1;
            }
        }
    }
}
