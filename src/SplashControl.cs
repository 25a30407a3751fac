/*
 * Runs the startup screen. It starts the Steam API and stats and calls each database getter once.
 * It then checks every second, starting after 2 seconds, until SteamStats reports active, and then
 * loads the "Menu" scene. After five failed checks the auth-failure panel is shown, but the checks
 * and init attempts go on.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Steamworks;

public class SplashControl : MonoBehaviour
{
    public GameObject panelAuthFail;
    public GameObject steamManager;
    private int timesFailed;

    // Use this for initialization
    void Start()
    {
        panelAuthFail.SetActive(false);
        timesFailed = 0;
        Invoke("VerifyPlayer", 2f);

        Invoke("InitializeSystems", 0.1f);

        if (SteamAPI.Init())
        {
            SteamStats.Initialize();
        }
    }

    private void InitializeSystems()
    {
        // Uses fixed IDs; only the calls matter here, and their results are unused.
        EquipmentDB.GetEquipment(999);
        ItemDB.GetItem(999);
        ShipDB.GetModel(999);
        QuestDB.GetQuestRef(0);
    }

    private void VerifyPlayer()
    {
        if (SteamStats.active)
        {
            Invoke("LoadMenu", 0.1f);
            panelAuthFail.SetActive(false);
            return;
        }
        else
        {
            timesFailed++;

            // The panel appears from the fifth failure on and stays hidden for earlier ones.
            if (timesFailed >= 5)
            {
                panelAuthFail.SetActive(true);
            }
            else
            {
                panelAuthFail.SetActive(false);
            }

            if (SteamAPI.Init())
            {
                SteamStats.Initialize();
            }
        }

        // Reached only on failure, because success returns before this line and so stops the
        // checks.
        Invoke("VerifyPlayer", 1f);
    }

    private void LoadMenu()
    {
        SceneManager.LoadScene("Menu");
    }

    public void Quit()
    {
        Application.Quit();
    }
}
