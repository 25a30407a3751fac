/*
 * Holds the one static save state (`data`) for the running game and moves it between new-game
 * setup, galaxy generation, sector travel and disk. A new game builds `data` in NewGame and then
 * fills it through CreateDefaultChar and CreateGalaxy, which call each other's helpers and read
 * the fields already set. Before any save or sector change, GetGameData copies live values from
 * the tagged Player object into `data`. SaveGame then serializes with BinaryFormatter to temp
 * files and swaps them into per-slot paths built from `gameFileIndex` and `saveType`. LoadGame
 * deserializes `data` back, and SetGameData re-points the other static holders at it, migrates
 * older saves and refreshes a backup copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Unity component whose instance methods need the scene's Player object, while the game state and
/// paths are static so they persist across scene loads such as the one GoToSector starts.
/// </summary>
public class GameData : MonoBehaviour
{
    /// <summary>
    /// Replaced wholesale by NewGame and LoadGame, so other holders of its parts
    /// (StationSystem.stationList, PChar.Char) must be re-pointed after each replacement, as
    /// NewGame and SetGameData do.
    /// </summary>
    public static GameDataInfo data;

    /// <summary>
    /// Created by StartThreadFunctions only while null, so the thread keeps running the
    /// UpdatesAsync method of whichever `data` instance existed when it was made;
    /// StopThreadFunctions clears it so the next start binds to the current `data`.
    /// </summary>
    public static Thread stationsThread;

    /// <summary>
    /// Same lifecycle as stationsThread, but runs FindNearestSector of the `data` instance current
    /// at creation.
    /// </summary>
    public static Thread findNearestSectorThread;

    public static Thread fileThread1;

    /// <summary>
    /// Null until Awake runs on some GameData component.
    /// </summary>
    public static System.Random rand;

    private GameObject Player;

    public static float timeGameStarted = 0f;

    /// <summary>
    /// Save slot number; the path properties format it with two digits, so slot 3 gives "03".
    /// </summary>
    public static int gameFileIndex = 1;

    /// <summary>
    /// SaveGame holds this lock for the whole serialize-and-swap sequence of both the data file and
    /// the info file.
    /// </summary>
    public static readonly object threadSaveLock = new object();

    public static System.Random itemRandom = new System.Random();

    public static readonly int sectorLevelCap = 52;

    /// <summary>
    /// Grid coordinates of the first sector made by CreateInitialSector.
    /// </summary>
    public const int startSectorX = 25;
    public const int startSectorY = 14;

    /// <summary>
    /// Appended to Application.dataPath, so the "/.." places the save folder one level above the
    /// data folder.
    /// </summary>
    public static string saveFolderName { get { return "/../Save_Data"; } }

    /// <summary>
    /// Both prefixes are the same string; data, info and backup files of a slot differ only by the
    /// suffix each full-path property appends.
    /// </summary>
    public static string shortSaveGamePath { get {return Application.dataPath + saveFolderName + "/SaveGameData_";} }
    public static string shortInfoGamePath { get {return Application.dataPath + saveFolderName + "/SaveGameData_";} }
    /// <summary>
    /// Saves are written here first and only moved over the slot file after serialization
    /// succeeded, so a failed write leaves the existing slot file as it was.
    /// </summary>
    public static string tempSaveGamePath { get {return Application.dataPath + saveFolderName + "/TempSaveGameData.dat";} }
    public static string tempInfoGamePath { get {return Application.dataPath + saveFolderName + "/TempSaveGameData_Info.dat";} }

    /// <summary>
    /// Receives the previous slot data file when File.Replace swaps the temp file in.
    /// </summary>
    public static string lastSaveGameBackupPath { get { return Application.dataPath + saveFolderName + "/LastSaveGameDataBackup.dat"; } }

    /// <summary>
    /// Built from Application.dataPath without saveFolderName, so this file lands outside the save
    /// folder.
    /// </summary>
    public static string lastSaveGameInfoBackupPath { get { return Application.dataPath + "/LastSaveGameInfoBackup.dat"; } }

    public static string fullSaveGamePath
    {
        get
        {
            // Slot 3 with saveType "_Auto" gives ".../Save_Data/SaveGameData_03_Auto.dat"; a
            // manual save (empty saveType) gives "SaveGameData_03.dat".
            return shortSaveGamePath + gameFileIndex.ToString("00") + saveType + ".dat";
        }
    }

    public static string fullSaveGameBackupPath
    {
        get
        {
            // Does not include saveType, so the manual and automatic saves of a slot share one
            // "_Bkp" file.
            return shortSaveGamePath + gameFileIndex.ToString("00") + "_Bkp.dat";
        }
    }

    public static string fullSaveInfoPath
    {
        get
        {
            // Also ignores saveType, so manual and automatic saves of a slot write the same
            // "_Info" file, e.g. "SaveGameData_03_Info.dat".
            return shortInfoGamePath + gameFileIndex.ToString("00") + "_Info.dat";
        }
    }

    public static bool ExistsAnySaveFile(int index)
    {
        // True if either the manual or the automatic data file of that slot exists; info and
        // backup files are not checked.
        return File.Exists(shortSaveGamePath + index.ToString("00") + ".dat") || 
            File.Exists(shortSaveGamePath + index.ToString("00") + "_Auto.dat");
    }

    public static float timePlayed = 0f;

    /// <summary>
    /// Suffix inserted into fullSaveGamePath; only SetSaveType and direct assignment change it, and
    /// GetGameData maps it back to 0 or 1.
    /// </summary>
    public static string saveType = string.Empty;
    public static class SaveType { public const int Manual = 0, Automatic = 1; }

    public static void SetSaveType(int mode)
    {
        // Any mode other than 0 selects the automatic suffix, not only SaveType.Automatic.
        saveType = mode == 0 ? string.Empty : "_Auto";
    }    

    /// <summary>
    /// Stamped on every save by GetGameData and compared with data.savedVersion in SetGameData to
    /// decide whether AdjustSaveGameToVersion runs.
    /// </summary>
    public static readonly float currVersion = 2.08f;

    public static string subVersion = "a";

    public static bool HasDeed(string deedName)
    {
        // Reads `data` directly, so it needs a game created or loaded first.
        return data.GetDeedCount(deedName) > 0;
    }

    void Start()
    {
        
    }

    public static void Validate()
    {
        if (null == data)
            data = new GameDataInfo();
    }

    public static void StartThreadFunctions()
    {
        // Mode 1 (the mode whose saves also record an arena wave in GetGameData) starts no
        // background threads and skips the faction update.
        if (data.gameMode == 1)
            return;
        FactionDB.GetFaction(1);
        data.UpdateFactionData();
        if (stationsThread == null)
            stationsThread = new Thread(data.UpdatesAsync);
        // A Thread object can be started only once, so this check guards a live thread, and
        // StopThreadFunctions discards stopped ones so a fresh Thread is built next time.
        if (!stationsThread.IsAlive)
            stationsThread.Start();        

        if (findNearestSectorThread == null)
            findNearestSectorThread = new Thread(data.FindNearestSector);
        if (!findNearestSectorThread.IsAlive)
            findNearestSectorThread.Start();
    }

    public static void StopThreadFunctions()
    {
        if (stationsThread != null)
        {
            // Fields are nulled after Abort so StartThreadFunctions creates new threads instead of
            // restarting these.
            stationsThread.Abort();
            stationsThread = null;
        }

        if (findNearestSectorThread != null)
        {
            findNearestSectorThread.Abort();
            findNearestSectorThread = null;
        }
    }

    void Awake()
    {
        rand = new System.Random();
    }

    public void NewGame(NewGameSetup gameSetup)
    {
        // Cached after the first lookup; the tag search runs only when the field is still null.
        if(Player == null)
            Player = GameObject.FindGameObjectWithTag("Player");
        
        // Only the setup options are copied here; the character, ship and crew are filled in by
        // CreateDefaultChar, and LoadGame calls this method with a default setup before
        // overwriting `data` from disk.
        data = new GameDataInfo();

        data.bumpDamage = gameSetup.bumpDamage;
        data.permadeath = gameSetup.permadeath;
        data.levelUnlocks = gameSetup.levelUnlocks;
        data.perkUnlocks = gameSetup.perkUnlocks;
        data.startQuestCode = gameSetup.startQuestCode;
        data.galaxy.size = gameSetup.galaxySize;

        // StationSystem works on the same list object as `data`, so station changes are carried
        // into the next save without copying.
        StationSystem.stationList = data.stationList;
    }

    public void GetPredefinedData()
    {
        Predefinitions predef = GameManager.predefinitions;
        GameDefinitions.shipClassDef = predef.shipClassDefinitions;
        GameDefinitions.shipRoleDef = predef.shipRoleDefinitions;

        TWeapon[] predefWeapons = predef.weapons;
        // Entries that already exist in `data` are overwritten by index with the predefined
        // weapon, and extra ones are appended; e.g. a save with 70 weapons and 65 predefined gets
        // 0–64 replaced and keeps 65–69 as they were.
        for(int i = 0; i < predefWeapons.Length; i++)
        {
            // Only the first 60 weapons take their name from language table 1; ApplyLanguage uses
            // the same limit.
            if (i < 60)
                predefWeapons[i].name = Lang.Get(1, i);
            if(i < data.weaponList.Count)
                data.weaponList[i] = predefWeapons[i];
            else
                data.AddWeaponData(predefWeapons[i]);
        }

        BaseCharacter[] predefChars = predef.Characters;

        var predefAIchar = predefChars;
        bool auxBool = false;
        // Same index-by-index refresh as the weapons, but for characters.
        for(int i = 0; i < predefAIchar.Length; i++)
        {
            if(i < data.NPCs.Count)
            {
                bool result = data.NPCs[i] is AICharacter;
                // The alive flag is read before the entry is replaced and written back afterwards,
                // so an NPC that died in this save stays dead after the refresh.
                auxBool = result && (data.NPCs[i] as AICharacter).alive;

                data.NPCs[i] = predefAIchar[i];

                if (result)
                    (data.NPCs[i] as AICharacter).alive = auxBool;
            }
            else
            {
                data.NPCs.Add(predefAIchar[i]);
            }
        }
    }

    public static void ApplyLanguage()
    {
        if (null != data)
        {
            // Does nothing before a game exists; otherwise renames weapons in place so a language
            // switch applies to the loaded game.
            for(int i = 0; i < data.weaponList.Count; i++)
            {
                if (i < 60)
                    data.weaponList[i].name = Lang.Get(1, i);
            }
        }
    }

    public void CreateDefaultChar(NewGameSetup gameSetup)
    {
        // PChar.Char is the same object as data.character, so every change below ends up in the
        // save.
        PChar.Char = data.character;
        PChar.Char.name = gameSetup.charName;
        PChar.Char.rep = new Reputation();
        PChar.Char.perks = new List<CharPerk>();

        CharPerk charPerk;
        Perk perk;
        List<Perk> startingPerks = gameSetup.startingPerks;

        //Add race perk first because it sets level 1 initial stats
        for (int i = 0; i < startingPerks.Count; i++)
        {
            // Only the first Background perk in the list is taken because of the break; a second
            // one is ignored. For [Feat A, Background B, Karma C, Background D] the final order is
            // B, A, C.
            perk = startingPerks[i];
            if (perk.type == PerkType.Background)
            {
                charPerk = new CharPerk(perk.id); 
                PChar.Char.perks.Add(charPerk);
                PChar.ApplyPerkRepChanges(perk);
                break;
            }
        }

        //Then ignore race and add any XP or Feat perk
        for (int i = 0; i < startingPerks.Count; i++)
        {
            // Experience and Feat perks are added in list order, after the Background perk.
            perk = startingPerks[i];
            if (((perk.type == PerkType.Experience) || (perk.type == PerkType.Feat)))
            {
                charPerk = new CharPerk(perk.id);
                PChar.Char.perks.Add(charPerk);
                PChar.ApplyPerkRepChanges(perk);
            }   
        }

        //Then ignore race, xp, and feats, and add any Karma or volatile last
        for (int i = 0; i < startingPerks.Count; i++)
        {
            // Karma and Volatile perks go last; perk types not tested in any of the three loops
            // are never added.
            perk = startingPerks[i];
            if (((perk.type == PerkType.Karma) || (perk.type == PerkType.Volatile)))
            {
                charPerk = new CharPerk(perk.id);
                PChar.Char.perks.Add(charPerk);
                PChar.ApplyPerkRepChanges(perk);                
            }
        }

        data.gameMode = gameSetup.gameMode;
        data.difficulty = gameSetup.difficulty;
        data.permadeath = gameSetup.permadeath;
        // Mode 1 turns the tutorial off for the character.
        if (data.gameMode == 1)
            PChar.Char.showTutorial = false;

        data.credits = gameSetup.startingCredits;
        // Story mode adds 5000 on top of the chosen amount, so 1000 starting credits become 6000.
        if(data.gameMode == 2) //Story Mode
            data.credits += 5000f;
        PChar.UpdateChar();

        //spaceship
        data.spaceShipData.shipModelID = gameSetup.shipID;
        // The model decides whether any weapons are equipped and, further down, which basic
        // equipment class is used.
        ShipModelData tempModel = ShipDB.GetModel(gameSetup.shipID);
        //weapons
        if (tempModel.weaponSpace > 0)
        {
            // Aim mode 0 binds the two starting weapons (0 and 7) to the mouse buttons; any other
            // mode binds them to gamepad shoulder buttons.
            if (gameSetup.aimMode == 0)
            {
                data.EquipWeapon(0, 0, KeyCode.Mouse0, 1);
                data.EquipWeapon(7, 0, KeyCode.Mouse1, 1);
            }
            else
            {
                // Keeps the index of the last non-empty joystick name; with names ["", "Pad"] the
                // index is 1 and the second joystick's buttons are bound, while no pad or only the
                // first pad uses joystick 1.
                int lastJoystickIndex = -1;
                for (int i = 0; i < Input.GetJoystickNames().Length; i++) {
                    if (Input.GetJoystickNames()[i] != "")
                        lastJoystickIndex = i;
                }
                if (lastJoystickIndex <= 0)
                {
                    data.EquipWeapon(0, 0, KeyCode.Joystick1Button5, 1);
                    data.EquipWeapon(7, 0, KeyCode.Joystick1Button4, 1);
                }
                else
                {
                    data.EquipWeapon(0, 0, KeyCode.Joystick2Button5, 1);
                    data.EquipWeapon(7, 0, KeyCode.Joystick2Button4, 1);
                }
            }
        }

        //blueprints
        if (PChar.HasPerk(324))
        {
            for (int i = 0; i < data.weaponList.Count; i++)
            {
                if (data.weaponList[i].itemLevel <= 8)
                    PChar.Char.AddBlueprint((int)ItemType.WeaponConstruction, i, 1);
            }
            Equipment eq;
            for (int i = 0; i < EquipmentDB.count; i++)
            {
                eq = EquipmentDB.GetEquipment(i);
                if (eq.itemLevel <= 6)
                    PChar.Char.AddBlueprint((int)ItemType.ShipEquipmentConstruction, eq.id, 1);
            }
        
            //SIMPLE
            PChar.Char.AddBlueprint(2, 45, 1);
            PChar.Char.AddBlueprint(2, 33, 1);
            PChar.Char.AddBlueprint(2, 34, 1);
            
            PChar.Char.AddBlueprint(2, 118, 1);
            PChar.Char.AddBlueprint(3, 20, 1);
            PChar.Char.AddBlueprint(3, 21, 1);
            PChar.Char.AddBlueprint(3, 22, 1);
            PChar.Char.AddBlueprint(3, 53, 1);
            PChar.Char.AddBlueprint(3, 23, 1);
            //radiation suits
            PChar.Char.AddBlueprint(3, 43, 1);
            PChar.Char.AddBlueprint(3, 44, 1);
            PChar.Char.AddBlueprint(3, 45, 1);
            PChar.Char.AddBlueprint(3, 46, 1);
            PChar.Char.AddBlueprint(3, 47, 1);
            //suits
            PChar.Char.AddBlueprint(3, 48, 1);
            PChar.Char.AddBlueprint(3, 52, 1);
            // spacetime suits
            PChar.Char.AddBlueprint(3, 9, 1);
            PChar.Char.AddBlueprint(3, 10, 1);

            // Sorted once after all additions.
            PChar.Char.SortBlueprints();
        }

        //Equipment
        ShipLoadout.AddBasicShipEquipment(data.spaceShipData, (int)tempModel.shipClass);
        data.InstallEquipment(EquipmentDB.GetEquipment(3), 1, KeyCode.Alpha1); // gen
        data.InstallEquipment(EquipmentDB.GetEquipment(12), 1, KeyCode.Alpha1); // aux power core
        data.InstallEquipment(EquipmentDB.GetEquipment(11), 1, KeyCode.Alpha1); // engine
        data.InstallEquipment(EquipmentDB.GetEquipment(65), 1, KeyCode.Alpha1); // Warp engine
        data.InstallEquipment(EquipmentDB.GetEquipment(20), 1, KeyCode.Alpha1); // construction facilities

        //Crew Members
        AddBasicCrewToShip(gameSetup.crewMemberID);

        // A negative id means no special crew member was chosen, and the list is left untouched.
        if (gameSetup.crewMemberID >= 0)
        {
            data.specialCrewUsed = new List<int>();
            data.specialCrewUsed.Add(gameSetup.crewMemberID);
        }

        // PlayerPrefs live outside the save file, so these control settings apply to whichever
        // game is played next on this machine.
        PlayerPrefs.SetInt("BoostToggle", 0);
        PlayerPrefs.SetInt("SteerMode", gameSetup.steerMode);
        PlayerPrefs.SetInt("AimMode", gameSetup.aimMode);
    }

    public void CreateGalaxy()
    {
        data.galaxy.shape = GalaxyShape.Sphere;
        // The stored size is one less than the half-width used for the scan. Size 10 gives
        // realSize 11, then 12 with stored size 11; any stored size of 31 or more becomes an open
        // galaxy of size 6.
        int realSize = data.galaxy.size + 1;

        data.fixedSize = true;
        if (realSize >= 32)
        {
            realSize = 6;
            data.galaxy.size = 6;
            data.fixedSize = false;
        }
        else
        {
            realSize += 1;
            data.galaxy.size ++;
        }
        // Called before the quadrant scan, so the start sector is sectors[0].
        CreateInitialSector();  // after fixedSize and the size: the factions' main quadrants are placed in the galaxy as it is

        float sizeFactorToCreate = 0f;
        // Scans a square of (2·realSize+1)² quadrant positions, e.g. 25×25 for realSize 12, and
        // creates a quadrant wherever the shape returns a positive factor, passing that factor on.
        for (int i = -realSize; i <= realSize; i ++)
        {
            for (int j = -realSize; j <= realSize; j ++)
            {
                sizeFactorToCreate = data.IsQuadrantInsideGalaxyShape(i,j);
                if (sizeFactorToCreate > 0f)
                {
                    data.CreateFullQuadrant(i, j, sizeFactorToCreate);
                }
            }
        }

        //ADDING A FEW QUADRANTS ON THE BORDER
        if (!data.fixedSize)
        {
            // For realSize 6, 6×0.66 rounds to 4, so positions −4..4 along each edge, nine per
            // edge.
            int tempRange = Mathf.RoundToInt(realSize * 0.66f);
            for (int i = -tempRange; i <= tempRange; i ++)
            {
                data.CreateFullQuadrant(i, -1 - realSize, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(i, 1 + realSize, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(-1 - realSize, i, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(1 + realSize, i, UnityEngine.Random.Range(0.6f, 0.8f));
            }

            // For realSize 6, 6×0.33 rounds to 2, so this pass visits positions −2..2 of each edge
            // again, all of them already visited by the first pass.
            tempRange = Mathf.RoundToInt(realSize * 0.33f);
            for (int i = -tempRange; i <= tempRange; i ++)
            {
                data.CreateFullQuadrant(i, -1 - realSize, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(i, 1 + realSize, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(-1 - realSize, i, UnityEngine.Random.Range(0.6f, 0.8f));
                data.CreateFullQuadrant(1 + realSize, i, UnityEngine.Random.Range(0.6f, 0.8f));
            }
        }
    }

    public void CreateInitialSector()
    {
        // The image set database is cleared before the first sector exists.
        ImageSetDB.ClearDB();
        // The start sector is marked discovered and spotted with an empty name and becomes the
        // current sector at index 0.
        TSector initialSector = new TSector(1, startSectorX, startSectorY, 1, 0);
        initialSector.discovered = true;
        initialSector.spotted = true;
        initialSector.name = "";
        data.sectors.Add(initialSector);
        data.currentSectorIndex = 0;
    }

    public void SaveMainFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // Writes to whatever path tempString holds, so tempString must be set before this runs.
        FileStream file = File.Create(tempString);
        bf.Serialize(file, data);
        if (file != null)
            file.Close();
        // Set only after the file is closed, so a reader of the flag sees a complete file; neither
        // flag is reset here.
        file1Done = true;
    } 

    public void SaveInfoFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // Uses the same temp path that SaveGame uses for the SaveFileInfo, but writes data.sectors
        // instead.
        FileStream file = File.Create(tempInfoGamePath);
        bf.Serialize(file, data.sectors);
        if (file != null)
            file.Close();
        file2Done = true;
    }

    public static bool file1Done = false, file2Done = false;

    public static string tempString;

    //returns false if something goes wrong and the save game isnt correctly modified
    public bool SaveGame()
    {
        // The save folder is created on first use so File.Create below can succeed.
        if (!Directory.Exists(Application.dataPath + saveFolderName))
        {
            Directory.CreateDirectory(Application.dataPath + saveFolderName);
        }

        BinaryFormatter bf = new BinaryFormatter();
        bool savedSuccess = false;
        lock (threadSaveLock)
        {
            SaveFileInfo saveFileInfo = new SaveFileInfo();
            FileStream file = null;
            // Up to five attempts; each one re-reads the live game through GetGameData and
            // recreates the temp file.
            int i = 0;
            do
            {
                try
                {
                    // Set before the attempt and cleared in the catch, so the loop condition sees
                    // the outcome of the last attempt.
                    savedSuccess = true;
                    saveFileInfo = GetGameData(true);
                    file = File.Create(tempSaveGamePath);
                    bf.Serialize(file, data);
                }
                catch (Exception e) 
                {
                    savedSuccess = false;
                    i++;
                    Debug.LogError("ERROR trying to save DATA FILE. Tried " + i + " times. Exception: " + e);
                }
            } while (!savedSuccess && i < 5);
            if (file != null)
                file.Close();

            if (savedSuccess)
            {
                // File.Replace swaps the temp file in, moves the old slot file to
                // lastSaveGameBackupPath and removes the temp file; a first save has nothing to
                // replace, so it copies and deletes instead.
                if (File.Exists(fullSaveGamePath))
                {
                    File.Replace(tempSaveGamePath, fullSaveGamePath, lastSaveGameBackupPath);
                }
                else //first time saving
                {
                    File.Copy(tempSaveGamePath, fullSaveGamePath);
                    File.Delete(tempSaveGamePath);
                }

                //SAVING INFO FILE NOW
                i = 0;
                do
                {
                    try
                    {
                        savedSuccess = true;
                        file = File.Create(tempInfoGamePath);
                        bf.Serialize(file, saveFileInfo);
                    }
                    catch (Exception e) 
                    {
                        savedSuccess = false;
                        i++;
                        Debug.LogError("ERROR trying to save INFO FILE. Tried " + i + " times. Exception: " + e);
                    }
                } while (!savedSuccess && i < 5);
                if (file != null)
                    file.Close();

                if (savedSuccess)
                {
                    if (File.Exists(fullSaveInfoPath))
                    {
                        File.Replace(tempInfoGamePath, fullSaveInfoPath, lastSaveGameInfoBackupPath);
                    }
                    else
                    {
                        File.Copy(tempInfoGamePath, fullSaveInfoPath);
                        File.Delete(tempInfoGamePath);
                    }
                }
                else // if failed to save Save Game Info file, ignores it
                {
                    // An info-file failure only logs; savedSuccess is forced back to true so the
                    // result reports the data file alone.
                    File.Delete(tempInfoGamePath);
                    Debug.LogError("Error updating INFO save file.");
                    savedSuccess = true;
                }
            }
            else
            {
                // After five failed data-file attempts the temp file is deleted, and neither the
                // slot file nor the info file is touched.
                Debug.LogError("Could NOT Save game.");
                File.Delete(tempSaveGamePath);
            }
            if (file != null)
                file.Close();

        }

        return savedSuccess;
    }

    public bool LoadGame()
    {
        if (File.Exists(fullSaveGamePath))
        {
            // Called first so the Player lookup and StationSystem are reset before `data` is
            // overwritten by the deserialized object.
            NewGame(new NewGameSetup());
            BinaryFormatter bf = new BinaryFormatter();
            // Reads the file for the current gameFileIndex and saveType; there is no catch here,
            // so a read or deserialize failure leaves through an exception.
            FileStream file = File.Open(fullSaveGamePath, FileMode.Open);
            data = (GameDataInfo)bf.Deserialize(file);
            file.Close();
            // Re-points the static holders at the new `data` and migrates older saves; returns
            // false only when the slot file is missing.
            SetGameData();
            return true;
        }
        return false;
    }

    public SaveFileInfo GetSaveGameInfo()
    {
        SaveFileInfo savedGameInfo = new SaveFileInfo();
        bool success = false;
        // `success` stays false when the info file is missing or fails to deserialize, and both
        // cases return the placeholder built below.
        if (File.Exists(fullSaveInfoPath))
        {
            BinaryFormatter bf = new BinaryFormatter();
            FileStream file = null;
            try
            {
                success = true;
                file = File.Open(fullSaveInfoPath, FileMode.Open);
                savedGameInfo = (SaveFileInfo)bf.Deserialize(file);
            }
            catch (Exception e) {
                success = false;
                Debug.LogError("ERROR trying to load INFO FILE. Exception: " + e);
            }
            if (file != null)
                file.Close();
        }        
        if (!success)
        {
            // Placeholder values such as level −1 and recentSaveType −1 set this apart from any
            // real summary that GetGameData produces.
            savedGameInfo = new SaveFileInfo();
            savedGameInfo.charName = "ERROR ON INFO FILE.";
            savedGameInfo.level = -1;
            savedGameInfo.version = 1.3f;
            savedGameInfo.gameMode = 0;
            savedGameInfo.difficulty = 0;
            savedGameInfo.permadeath = false;
            savedGameInfo.arenaWave = 1;
            savedGameInfo.credits = 0;
            savedGameInfo.shipModelID = 1;
            savedGameInfo.timePlayed = 0;
            savedGameInfo.recentSaveType = -1;
            savedGameInfo.lastSaveDateTime = new DateTime(2022, 08, 03);
        }
        else if (savedGameInfo.lastSaveDateTime == DateTime.MinValue)
        {
            savedGameInfo.lastSaveDateTime = File.GetLastWriteTime(fullSaveInfoPath);
        }
        return savedGameInfo;
    }

    //currently only variables needed for random systems are saved. Layout, direction, etc.. are calculated after initialization only when needed
    public SaveFileInfo GetGameData(bool isSaving)
    {
        if(Player == null)
            Player = GameObject.FindGameObjectWithTag("Player");

        SpaceShip spaceShip = Player.GetComponent<SpaceShip>();
        // Stamps the current version so a later load can tell whether migration is needed.
        data.savedVersion = currVersion;
        // Takes the list reference back from StationSystem, matching what NewGame and SetGameData
        // assign to it.
        data.stationList = StationSystem.stationList;
        data.credits = Player.GetComponent<CargoSystem>().credits;
        data.playerPosX = Player.transform.position.x;
        data.playerPosZ = Player.transform.position.z;
        data.playerYrotation = Player.transform.localEulerAngles.y;

        // Only non-saving callers (sector moves) commit towed objects, so saving does not change
        // what the ship is towing.
        if (!isSaving)
            data.CommitTowedObjects(spaceShip.stats.warpTowageCapacity);

        // The ship's own data object is stored and then overwritten with the live hit points,
        // energy, shield, warp cooldown and charge count.
        data.spaceShipData = spaceShip.shipData;
        ShipStats stats = spaceShip.stats;
        data.spaceShipData.HPstatus = spaceShip.currHP;
        data.spaceShipData.HPbase = spaceShip.baseHP;
        data.spaceShipData.warpCooldown = spaceShip.warpCooldown;
        data.spaceShipData.energyStatus = stats.currEnergy;
        data.spaceShipData.energyBase = stats.baseEnergy;
        data.spaceShipData.shieldStatus = stats.currShield;
        data.spaceShipData.shieldBase = stats.baseShield;
        data.spaceShipData.powerChargeCount = spaceShip.fluxChargeSys.GetCharges();

        spaceShip.SaveActiveEquipmentCooldowns();

        //mercenary data
        PlayerControl player = Player.GetComponent<PlayerControl>();
        // Each mercenary writes its own state into the character data before serialization.
        for (int i = 0; i < player.mercenaries.Count; i++)
        {
            player.mercenaries[i].GetComponent<AIMercenary>().SaveCharData();
        }

        // A small summary built separately from `data`, for reading saves without deserializing
        // the whole game; the arena wave is filled only in mode 1.
        SaveFileInfo saveFileInfo = new SaveFileInfo();
        saveFileInfo.gameMode = data.gameMode;
        saveFileInfo.difficulty = data.difficulty;
        saveFileInfo.permadeath = data.permadeath;
        if (data.gameMode == 1)
            saveFileInfo.arenaWave = data.arenaData.waveNumber;
        saveFileInfo.charName = data.character.name;
        saveFileInfo.level = data.character.level;
        saveFileInfo.credits = data.credits;
        saveFileInfo.version = currVersion;
        saveFileInfo.shipModelID = data.spaceShipData.shipModelID;
        saveFileInfo.timePlayed = data.totalTimePlayed;
        // Maps the suffix back to the SaveType numbers: empty is 0 (Manual), anything else is 1.
        saveFileInfo.recentSaveType = saveType == string.Empty ? 0 : 1; // 0 -> Manual, 1 -> Auto
        saveFileInfo.lastSaveDateTime = DateTime.Now;

        return saveFileInfo;
    }

    private void VerifySaveFileBackup()
    {
        // time check to reduce file duplication count
        if (DateTime.Now < GameManager.lastBackupSaved.AddMinutes(5))
            return;

        // Manages backup of most recent valid save file as file index _Bkp
        File.Copy(fullSaveGamePath, fullSaveGameBackupPath, true); // overwrite
        GameManager.lastBackupSaved = DateTime.Now;
    }

    private void SetGameData()
    {
        // GenData's temporary state is reset before the new `data` is wired in.
        GenData.ResetTempStuff();
        StationSystem.stationList = data.stationList;

        //load players char
        PChar.Char = data.character;

        //load updated advanced variables
        PChar.UpdateChar();

        //adjust save game data to be compatible with this version
        if (data.savedVersion == 0 || data.savedVersion < currVersion)
            AdjustSaveGameToVersion();

        //reset compatibility stuff in case it wasnt loaded correctly
        if (data.specialCrewUsed == null)
            data.specialCrewUsed = new List<int>();

        List<Quest> pcActiveQuests = PChar.Char.activeQuests;
        Quest currActiveQuest;
        // Each saved quest is replaced by a fresh definition looked up by refCode; a lookup that
        // returns refCode 0 removes the quest, and `q` steps back so the next quest is not
        // skipped.
        for (int q = 0; q < pcActiveQuests.Count; q ++)
        {
            currActiveQuest = QuestDB.GetQuestRef(pcActiveQuests[q].refCode);
            if (currActiveQuest.refCode == 0)
            {
                pcActiveQuests.RemoveAt(q);
                q -= 1;
                continue;
            }
            // Generated quests keep their saved id, generated objectives, par1 and status on top
            // of the fresh definition; other quests stay as saved in the list.
            if (pcActiveQuests[q].type == QuestType.Generated)
            {
                currActiveQuest.id = pcActiveQuests[q].id;
                
                //adjusting objectives from generation, because id had changed from original
                for (int i = 0; i < currActiveQuest.objectives.Length; i ++)
                {
                    if (currActiveQuest.objectives[i].type == QuestObjectiveType.Generate)
                        currActiveQuest.objectives[i] = pcActiveQuests[q].objectives[i];
                }
                currActiveQuest.par1 = pcActiveQuests[q].par1;
                currActiveQuest.status = pcActiveQuests[q].status;
                pcActiveQuests[q] = currActiveQuest;
            }

            // converting old item rarities to new ones
            for (int i = 0; i < currActiveQuest.objectives.Length; i ++)
            {
                if (currActiveQuest.objectives[i].type == QuestObjectiveType.ObtainItem &&
                    currActiveQuest.objectives[i].par1 == 3)
                    currActiveQuest.objectives[i].par3 = ItemDB.GetItem(currActiveQuest.objectives[i].par2).rarity;
            }
        }

        //Create backup saved game file
        VerifySaveFileBackup();
    }

    private void AdjustSaveGameToVersion()
    {
        data.GetCurrentSector();

        //setting mercenaries back to alive - fixed because of merc checkup when loading and fixing char name
        if (data.savedVersion <= 2f)
        {
            for (int i = 0; i < data.character.mercenaries.Count; i ++)
            {
                if (!data.character.mercenaries[i].alive)
                {
                    data.character.mercenaries[i].alive = true;
                    Debug.Log(data.character.mercenaries[i].Name() + " was dead");
                }
            }
        }

        //Changing Ceptor from MK2 (Old) Cap Ship to MK 1 (New)
        if (data.savedVersion <= 2.06f)
        {
            BuiltInEquipmentData builtInData;
            if (data.spaceShipData.builtInData != null)
            {
                builtInData = data.spaceShipData.builtInData.Find(x => x.equipmentID == 145);
                if (null != builtInData)
                    builtInData.equipmentID = 182;
            }
            
            for (int i = 0; i < data.character.mercenaries.Count; i ++)
            {
                if (data.character.mercenaries[i].shipData.builtInData != null)
                {
                    // For each mercenary ship, the first 182 entry is removed before the first 145
                    // entry is renamed to 182, so a ship that had one of each ends with a single
                    // 182 entry.
                    builtInData = data.character.mercenaries[i].shipData.builtInData.Find(x => x.equipmentID == 182);
                    // added this because it used to just change the id, and so had both cap ship id and now the new
                    if (null != builtInData)
                        data.character.mercenaries[i].shipData.builtInData.Remove(builtInData);
                    builtInData = data.character.mercenaries[i].shipData.builtInData.Find(x => x.equipmentID == 145);
                    if (null != builtInData)
                        builtInData.equipmentID = 182;
                }
            }
        
        }

        if (data.savedVersion <= 2.07f)
        {
            // makes sure all workshops got quests
            for (int i = 0; i < data.stationList.Count; i ++)
            {
                if (data.stationList[i] is Workshop)
                    data.stationList[i].hasQuests = true;
            }           

            Quest tempQuest;
            for (int i = 0; i < data.character.activeQuests.Count; i ++)
            {
                // Null sprite overrides become empty strings; the quest is read into a local,
                // changed and stored back at the same index.
                if (data.character.activeQuests[i].spriteOverride1 == null)
                {
                    tempQuest = data.character.activeQuests[i];
                    tempQuest.spriteOverride1 = string.Empty;
                    data.character.activeQuests[i] = tempQuest;
                }
            }

            //ADDED THIS because a few variables were added to the merc_info struct
            for (int i = 0; i < data.character.mercenaries.Count; i ++)
            {
                data.character.mercenaries[i].GetCharacterIndex();
            }

            //LEVEL UP explanation quest trigger
            if (data.character.level <= 20 && data.character.HasPerk(0) && 
                data.startQuestCode != 100) // if skipped tutorial dont add
            {
                if (null == data.questTrigger)
                    data.questTrigger = new List<QuestTriggerData>();
                data.questTrigger.Add(new QuestTriggerData(135, 1f));
            }
        }

    }

    public void AddBasicCrewToShip(int copilotID)
    {
        ShipModelData modelData = ShipDB.GetModel(data.spaceShipData.shipModelID);
        // Saves can lack a crew list, so one is created before anything is added.
        if(data.spaceShipData.members == null)
            data.spaceShipData.members = new List<AssignedCrewMember>();

        AssignedCrewMember crewMember;
        CrewMember character = null;
        
        // A negative id means no copilot; a non-null result is placed in the first seat's
        // position, or stored as cargo item type 5 when the model has no seats.
        if (copilotID >= 0)
            character = CrewDB.GetCrewMember(copilotID);

        //Add copilot to copilot slot or to cargo
        if (character != null)
        {
            if (modelData.crewSpace.Length != 0)
            {
                crewMember = new AssignedCrewMember();
                crewMember.position = modelData.crewSpace[0].position;
                crewMember.crewMemberID = character.id;
                data.spaceShipData.members.Add(crewMember);
            }
            else
            {
                CargoItem cItem = new CargoItem();
                cItem.itemType = 5;
                cItem.itemID = character.id;
                data.spaceShipData.cargo.Add(cItem);
            }
        }

        //Basic crew to ship models
        CrewSeat crewSeat;
        for (int j = 0; j < modelData.crewSpace.Length; j ++)
        {
            crewSeat = modelData.crewSpace[j];
            // When a seat's position has fewer members than its minimum, minRequired new members
            // are added, not just the missing number; with a minimum of 2 and the copilot already
            // there, the position ends with 3.
            if (GetCrewPositionQuantity(crewSeat.position) < crewSeat.minRequired)
            {
                for (int i = 0; i < crewSeat.minRequired; i ++)
                {
                    character = CrewDB.CreateCrewMember(1, 1, 1, 0, false);
                    character.skills = new List<CrewSkill>();
                    // The skill's first argument is the seat position, so each generated member is
                    // skilled for the seat it fills.
                    CrewSkill crewSkill = new CrewSkill((int)crewSeat.position, 0, 1, 1, character, true, null);
                    character.skills.Add(crewSkill);

                    crewMember = new AssignedCrewMember();
                    crewMember.position = crewSeat.position;
                    crewMember.crewMemberID = character.id;
                    data.spaceShipData.members.Add(crewMember);
                }
            }
        }
    }

    private int GetCrewPositionQuantity(CrewPosition position)
    {
        int quantity = 0;
        // Counts every assigned member at the given position, the copilot included.
        for (int i = 0; i < data.spaceShipData.members.Count; i ++)
        {
            if (data.spaceShipData.members[i].position == position) 
                quantity += 1;
        }
        return quantity;
    }

    public void MovePlayerToStation(Station station)
    {
        // Snapshot of the live state into `data` before the player leaves, including the
        // towed-object commit.
        GetGameData(false);

        data.lastSector = data.GetCurrentSector();
        QuestControl.instance.RemoveDistressSignalQuests(startSectorY, data.currentSectorIndex);

        // The player is placed at a fixed offset of (+70, +40) from the station.
        data.playerPosX = station.x + 70;
        data.playerPosZ = station.y + 40;
        int newSectorIndex = station.sectorIndex;
        data.currentSectorIndex = newSectorIndex;

        //saves merc current sector index
        AIMercenary aiMerc;
        // Each mercenary is reset, moved to the station's sector and saved, so it arrives with the
        // player.
        for (int i = 0; i < PlayerControl.inst.mercenaries.Count; i ++)
        {
            aiMerc = PlayerControl.inst.mercenaries[i].GetComponent<AIMercenary>();
            aiMerc.ResetCharPositions();
            aiMerc.aiMercChar.sectorIndex = newSectorIndex;
            aiMerc.SaveCharData();
        }

        // In an open galaxy, missing quadrants in the 5×5 block around the destination are
        // created; for quadrant (3, −1) that is x 1..5 and y −3..1, each with a random factor
        // between 0.5 and 1.
        if (!data.fixedSize)
        {
            Quadrant quad = data.sectors[newSectorIndex].bg.quadrant;
            for (int j = quad.x - 2; j < quad.x + 3; j ++)
            {
                for (int k = quad.y - 2; k < quad.y + 3; k ++)
                {
                    if (data.GetExistingQuadrant(j, k) == null)
                        data.CreateFullQuadrant(j, k, UnityEngine.Random.Range(0.5f, 1f));
                }
            }
        }
    }

    public void GoToSector(int X, int Y, float plrX, float plrY)
    {
        GetGameData(false);

        data.lastSector = data.GetCurrentSector();
        QuestControl.instance.RemoveDistressSignalQuests(startSectorY, data.currentSectorIndex);

        data.playerPosX = plrX;
        data.playerPosZ = plrY;
        // The sector at (X, Y) is looked up, its data is generated on first visit, and it becomes
        // the current sector.
        int index = data.GetSectorIndex(X, Y, -1);
        data.currentSectorIndex = index;

        if (!data.sectors[index].generated)
        {
            data.sectors[index].GenerateSectorData(2);
        }

        // Same 5×5 block of quadrants around the destination as in MovePlayerToStation.
        if (!data.fixedSize)
        {
            Quadrant quad = data.sectors[index].bg.quadrant;
            for (int j = quad.x - 2; j < quad.x + 3; j ++)
            {
                for (int k = quad.y - 2; k < quad.y + 3; k ++)
                {
                    if (data.GetExistingQuadrant(j, k) == null)
                        data.CreateFullQuadrant(j, k, UnityEngine.Random.Range(0.5f, 1f));
                }
            }
        }

        // The scene is loaded last, after `data` already holds the destination sector and
        // position.
        SceneManager.LoadScene("Scene_1");
    }

    public static string GetVersionText(float version, bool addSubVersion)
    {
        // The en-US culture keeps the decimal point a '.' whatever the system locale is.
        System.Globalization.CultureInfo customCulture = new System.Globalization.CultureInfo("en-US");

        // A version of 0 always shows this fixed text.
        if (version == 0)
            return "1.0.7";
        
        string returnValue = version.ToString("0.00", customCulture);
        // turns the 2nd decimal digit into its own version part
        if (returnValue.Length > 3)
        {
            string newLastDigit = "." + returnValue[3];
            returnValue = returnValue.Remove(3) + newLastDigit;
        }

        // adds letter for sub version
        if (addSubVersion)
            returnValue += subVersion;
        
        return returnValue;
    }
}
