/*
 * Prepares a gameplay scene when it loads. Awake caches the tagged manager, player and UI objects
 * and resets shared side-info and text state. Start, which Unity runs after Awake, places the
 * player ship and restores its HP, energy, shield and charges from GameData, then starts the map,
 * UI and game manager. Update runs a short FPS-counter timer, and OnDestroy stops GameData's
 * thread functions.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class GameLauncher : MonoBehaviour
{
    GameObject Player;
    GameObject PlayerUI;
    GameObject Manager;
    SpaceShip ss;


    void Awake()
    {
        Manager = GameObject.FindGameObjectWithTag("GameManager");
        if (GameData.data == null)
            SceneManager.LoadScene("Menu");

        Player = GameObject.FindGameObjectWithTag("Player");
        ss = Player.GetComponent<SpaceShip>();
        PlayerUI = GameObject.FindGameObjectWithTag("PlayerUI");

        SideInfo.Reset();

        LangText.CleanTextBuffer();
    }

    void Start()
    {
        Player.transform.position = new Vector3(GameData.data.playerPosX, 0f, GameData.data.playerPosZ);
        Player.transform.localEulerAngles = new Vector3(0f, GameData.data.playerYrotation, 0f);

        int activeSceneIndex = SceneManager.GetActiveScene().buildIndex;
        GameManager.instance.inGame = activeSceneIndex == 2 || activeSceneIndex == 4;

        // An HPstatus of -1, the SpaceShipData default, means there is no saved damage, so HP,
        // energy and shield start full. The shield maximum is baseShield scaled by the shield
        // energy modifier.
        if (GameData.data.spaceShipData.HPstatus == -1)
        {
            // fresh start
            ss.currHP = ss.stats.baseHP;
            ss.stats.currEnergy = ss.stats.baseEnergy;
            ss.stats.currShield = ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield);
        }
        else // continue previous damage
        {
            ss.currHP = GameData.data.spaceShipData.HPstatus;
            ss.stats.currEnergy = GameData.data.spaceShipData.energyStatus;
            ss.stats.currShield = GameData.data.spaceShipData.shieldStatus;
            ss.warpCooldown = GameData.data.spaceShipData.warpCooldown;
            ss.fluxChargeSys.SetCharges(GameData.data.spaceShipData.powerChargeCount);
        }

        // Restored values above the current maxima are cut down, e.g. a saved energy of 120 with
        // baseEnergy 100 becomes 100.
        if (ss.currHP > ss.baseHP)
            ss.currHP = ss.baseHP;
        if (ss.stats.currEnergy > ss.stats.baseEnergy)
            ss.stats.currEnergy = ss.stats.baseEnergy;
        if (ss.stats.currShield > ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield))
            ss.stats.currShield = ss.stats.baseShield * ss.energyMmt.valueMod((int)SSEnergy.Shield);

        // These calls run after the status is restored and clamped, so they see the final values.
        GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>().RevealConnectedSectors();

        // initial references to setup important variables
        PlayerUI.GetComponent<PlayerUIControl>().UpdateUI();
        ss.CallUpdateBar();
        Manager.GetComponent<GameManager>().SetupGame();
        PerkDB.CheckPurchaseDate(true);

        // When the counter is enabled it is reset with true now, and Update resets it with false
        // two seconds later.
        if (Manager.GetComponent<FPS_Counter>().enabled)
        {
            Manager.GetComponent<FPS_Counter>().Reset(true);
            checkFPSCounter = 2;
        }

        if (PChar.Char.VerifySkillsIntegrity())
            Player.GetComponent<PlayerControl>().CalculateShip(true);
    }

    /// <summary>
    /// Logs three numbered lines per perk: the reference name, the unlock text reference and the
    /// text. The counter is zero-padded and runs on, so two perks give 000 to 005, and each line
    /// ends in '|'.
    /// </summary>
    void CreatePerksLanguageTxt()
    {
        List<Perk> perks = PerkDB.GetAllPerks();
        string ret = "";

        int count = 0;
        for (int p = 0; p < perks.Count; p++)
        {
            ret += count.ToString("000") + " " + perks[p].refName + "|\n";
            count++;

            ret += count.ToString("000") + " " + perks[p].unlockTextRef + "|\n";
            count++;

            ret += count.ToString("000") + " " + perks[p].text + "|\n";
            count++;
        }

        Debug.Log(ret);
    }

    /// <summary>
    /// Seconds left before Update resets the FPS counter; 0 means no reset is pending.
    /// </summary>
    private float checkFPSCounter = 0; // verify if is a good hardware for the game
    void Update()
    {
        // Counts down by frame time, fires once on the frame the timer reaches zero, then rests at
        // 0.
        if (checkFPSCounter > 0)
        {
            checkFPSCounter -= Time.deltaTime;
            if (checkFPSCounter <= 0)
            {
                Manager.GetComponent<FPS_Counter>().Reset(false);
                checkFPSCounter = 0;
            }
        }
    }

    private void OnDestroy()
    {
        GameData.StopThreadFunctions();
    }
}
