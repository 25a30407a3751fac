using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Manages a carrier's hangar. Ships first reserve space in tempShips while flying in, then move to
/// dockedShips on arrival. Docked ships are repaired one at a time and launched one at a time.
/// </summary>
public class CarrierControl : MonoBehaviour
{
    public int hangarSpace;
	public ShipClassLevel maxShipSize;

    public SpaceShip ss;
    public Transform hangar;
    public bool isPlayer;
    public bool active;

    private List<DockedShip> dockedShips;
    private List<DockedShip> tempShips;
    private float hpRepairedPerSec;

    private float repairCount;
    [Tooltip("Delay between each repair on docked ships")]
    private const float repairTime = 0.25f;

    private float launchCount;
    [Tooltip("Delay between each ship launch")]
    private const float shipLaunchTime = 0.5f;

    /// <summary>
    /// Sets up the hangar of the carrier from its ship model and, for the player, fills it with the docked fleet members if requested.
    /// </summary>
    /// <param name="ss"></param>
    /// <param name="shipData"></param>
    /// <param name="populate"></param>
    public void Setup(SpaceShip ss, ShipModelData shipData, bool populate)
    {
        this.ss = ss;

        // Just for safety. Normally should not happen as it's called on Awake from spaceship through ownership update
        if (dockedShips == null)
        {
            dockedShips = new List<DockedShip>();
        }

        if (tempShips == null)
        {
            tempShips = new List<DockedShip>();
        }

        hangarSpace = shipData.hangarShipSpace;

        hangar = null;

        isPlayer = ss.CompareTag("Player");

        // Class values start at 1 and the definitions table is indexed from 0, so a class 5
        // carrier reads entry 4.
        hpRepairedPerSec = GameManager.predefinitions.shipClassDefinitions[(int)shipData.shipClass - 1].hangarHPRepair;
        hpRepairedPerSec += ss.stats.hangarRepairBonus;

        // A negative repair bonus can push the rate below zero. It is clamped so a docked ship
        // never loses HP while waiting.
        if (hpRepairedPerSec < 0)
        {
            hpRepairedPerSec = 0;
        }

        // A carrier takes ships up to three classes below its own, e.g. class 6 docks up to class
        // 3. Small carriers fall back to Shuttle below.
        maxShipSize = (ShipClassLevel)((int)shipData.shipClass - 3);

        if ((int)maxShipSize < 1)
        {
            maxShipSize = ShipClassLevel.Shuttle;
        }

        // Hangar for the player's carrier
        if (populate && isPlayer)
        {
            PopulateCarrier();
        }

        // Update uses dockedShips, so the component is enabled only once the lists above exist.
        enabled = true;
    }

    private void Update()
    {
        // Repair ships in hangar if these are not full HP and there's enough FixPoints
        repairCount -= Time.deltaTime;

        // Both timers start at zero, so the first frame repairs and launches at once.
        if(repairCount <= 0)
        {
            RepairDockedShips();
            repairCount = repairTime;
        }

        // Crappy squad launch. They are launched one by one depending on the order in the list, which follows "docking order"
        launchCount -= Time.deltaTime;

        if(launchCount <= 0f)
        {
            LaunchShips();
            launchCount = shipLaunchTime;
        }
    }

    private void LaunchShips()
    {
        // The first ship queued for launch will be looked for
        for (int i = 0; i < dockedShips.Count; ++i)
        {
            // And launched
            if (dockedShips[i].launching)
            {
                GameManager.instance.LaunchFleetShip(dockedShips[i].aiMercChar, this, dockedShips[i].setMainTarget);
                ss.PlaySoundOnShip(ObjManager.GetAudio("Audio/launch_ship_1"));
                // Only one ship leaves per tick, so a queued squad launches one every half second,
                // in list order.
                break;
            }
        }
    }

    /// <summary>
    /// Each call it repairs an X amount of HP to the first
    /// docked ship (mercenary) that is not full.
    /// </summary>
    private void RepairDockedShips()
    {
        // Only the first ship below full HP is repaired on each tick, so ships are repaired in
        // docking order, one after another.
        int reps = 0;

        if (dockedShips != null && dockedShips.Count > 0)
        {
            // Jump on the first one that is not full
            while (reps < dockedShips.Count)
            {
                if (dockedShips[reps].aiMercChar.shipData.HPPercent < 1)
                {
                    // If the ship is repaired, check if auto launch as well
                    // Automatical launch of a repaired ship
                    if (dockedShips[reps].aiMercChar.RepairShip(hpRepairedPerSec * repairTime, this) && 
                        dockedShips[reps].aiMercChar.behavior.autoLaunchAfterRepair && !dockedShips[reps].aiMercChar.stayDocked)
                    {
                        dockedShips[reps].launching = true;
                    }

                    break;
                }

                reps++;
            }
        }
    }

    /// <summary>
    /// TRUE - Ship is allowed to come close to the carrier till we check if it has enough hangar space
    /// FALSE - Ship is not alowed to come close
    /// </summary>
    /// <param name="aiMercChar"></param>
    public bool RequestHangarDocking(AIMercenaryCharacter aiMercChar)
    {
        ShipModelData shipModelData = aiMercChar.ModelData();

        // Optimized by leaving it out of the "for" that is inside.
        if ((int)shipModelData.shipClass > (int)maxShipSize)
        {
            // The size check comes first, so a ship that can never fit reserves nothing.
            return false;
        }

        // If it's already in temp, don't need to check again
        if (GetTempShipIndex(aiMercChar) >= 0)
        {
            // A ship that already holds a reservation gets true without being counted again.
            // Otherwise repeated requests would reserve its space twice.
            return true;
        }

        // Check if there's enough hangar space in the whole list, both tmp and in dock (transit and already docked)
        if (FreeHangarSpace() >= shipModelData.fleetSpaceOcupied)
        {
            // The reservation counts against free space until PerformDocking or
            // CancelHangarDocking removes it.
            tempShips.Add(new DockedShip(aiMercChar, shipModelData));
            return true;
        }

        return false;
    }

    /// <summary>
    /// True if it's successfully added, false if there's not enough space. Should've been checked before.
    /// </summary>
    /// <param name="aiMercChar"></param>
    /// <param name="shipModelData"></param>
    public bool PerformDocking(AIMercenaryCharacter aiMercChar, ShipModelData shipModelData)
    {
        // Docking requires an earlier RequestHangarDocking. Space is not checked again because the
        // reservation already holds it.
        int tempIndex = GetTempShipIndex(aiMercChar);

        // Omptimized one less iteration by checking the size before the loop
        if ((int)shipModelData.shipClass > (int)maxShipSize || tempIndex < 0)
        {
            return false;
        }

        // Move it from the temp docked ships to the actual docked ships
        dockedShips.Add(tempShips[tempIndex]);
        // The entry is added before the temp entry is removed by lookup, so the same DockedShip
        // object, with its stored model data, moves across.
        RemoveTempShip(aiMercChar);

        ss.PlaySoundOnShip(ObjManager.GetAudio("Audio/docking_short"));

        return true;
    }

    public void PopulateCarrier()
    {
        List<AIMercenaryCharacter> nestedList = PChar.Char.GetHangarDockedAIFleetMembers();

        for (int i = 0; i < nestedList.Count; ++i)
        {
            AddDockedShip(nestedList[i]);
        }
    }

    public void AddDockedShip(AIMercenaryCharacter aiMercChar)
    {
        // Neither this path nor PopulateCarrier checks size or free space.
        dockedShips.Add(new DockedShip(aiMercChar, aiMercChar.ModelData()));
    }

    public void CancelHangarDocking(AIMercenaryCharacter aiMercChar)
    {
        RemoveTempShip(aiMercChar);
    }

    private bool RemoveTempShip(AIMercenaryCharacter aiMercChar)
    {
        int tempShipIndex = GetTempShipIndex(aiMercChar);

        if (tempShipIndex >= 0)
        {
            tempShips.RemoveAt(tempShipIndex);
            return true;
        }

        return false;
    }

    public void AddToLaunchQueue(AIMercenaryCharacter aiMercChar, Transform mainTarget)
    {
        // Only ships already inside can be queued. A ship still in transit is ignored.
        int index = GetDockedShipIndex(aiMercChar);

        if (index >= 0)
        {
            aiMercChar.stayDocked = false;
            dockedShips[index].setMainTarget = mainTarget; // Launch the ship with the last target opretaion. Could be a base, a center or a ship (if available)
            dockedShips[index].launching = true;
        }
    }

    public bool RemoveDockedShip(AIMercenaryCharacter aiMercChar)
    {
        int index = GetDockedShipIndex(aiMercChar);

        if (index >= 0)
        {
            dockedShips.RemoveAt(index);
            return true;
        }

        return false;
    }

    private int GetTempShipIndex(AIMercenaryCharacter aiMercChar)
    {
        for(int i = 0; i < tempShips.Count; ++i)
        {
            if(tempShips[i].aiMercChar == aiMercChar)
            {
                return i;
            }
        }

        return -1;
    }

    private int GetDockedShipIndex(AIMercenaryCharacter aiMercChar)
    {
        for (int i = 0; i < dockedShips.Count; ++i)
        {
            if (dockedShips[i].aiMercChar == aiMercChar)
            {
                return i;
            }
        }

        return -1;
    }

    private int FreeHangarSpace()
    {
        // The result can go negative when the hangar was filled without checks. Example: 10 space
        // with 3 reserved and 4 docked leaves 3.
        int freeSpace = hangarSpace; // Initializes with the total before making the operation of subtracting the ones already spoken for

        for (int i = 0; i < tempShips.Count; ++i) // Subtract the amount of space needed by those ships requesting for their entrance
        {
            freeSpace -= tempShips[i].shipModelData.fleetSpaceOcupied;
        }

        for(int i = 0; i < dockedShips.Count; ++i) // Subtract the amount of space needed by those ships occupying space
        {
            freeSpace -= dockedShips[i].shipModelData.fleetSpaceOcupied;
        }

        return freeSpace; // This is what's available - Do not subtract from hangarSpace variable, as it's constant.
    }
}

[System.Serializable]
public class DockedShip
{
    public AIMercenaryCharacter aiMercChar;
    public ShipModelData shipModelData; // The model can be taken from the character, but this is to lose less time later on, when the "for" does this for us

    public bool launching;
    public Transform setMainTarget; // Last mainTarget

    public DockedShip(AIMercenaryCharacter aiMercChar, ShipModelData shipModelData)
    {
        this.aiMercChar = aiMercChar;
        this.shipModelData = shipModelData;
    }
}
