/*
 * Drives the tutorial panel: Open fills title and body, shows the panel and, unless the id is
 * exempt or pausing is off, blocks controls and sets Time.timeScale to 0, then starts a short
 * background flash. Update runs that flash as a two-step timer and ends the tutorial through
 * CloseDefinetly when UIClose is pressed. CloseDefinetly marks the current id seen and restores
 * time before Close hides the panel, while Close alone leaves timeScale unchanged. The pause
 * choice is kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class TutorialControl : MonoBehaviour
{
    bool pauseOnTutorial = true;
    /// <summary>
    /// Tutorial ids whose panel never pauses the game, whatever the pause setting.
    /// </summary>
    readonly int[] ignorePauseIDs = new[] { 0, 2, 15, 18, 22, 25, 26, 27, 37, 38, 40 };

    Text tittleText;
    Text mainText;

    GameObject panel;
    GameObject panelBG;
    PlayerControl pc;
    Toggle showToggle;
    Toggle pauseToggle;
    int currTutorialID;

    float timeCount;
    /// <summary>
    /// 0 is idle, 1 counts down before the flash colour is applied, and 2 counts down before the
    /// saved colour returns.
    /// </summary>
    int state;
    Color color;

    

    Rewired.Player player;

    #region Properties

    public bool panelStatus
    {
        get
        {
            return panel.activeSelf;
        }
    }

    #endregion
    void Awake()
    {
        Setup();
        Close();
    }

    void Setup()
    {
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        panel = transform.Find("Panel").gameObject;
        panelBG = panel.transform.Find("BG").gameObject;
        color = panelBG.GetComponent<Image>().color;
        mainText = panel.transform.Find("MainText").GetComponent<Text>();
        tittleText = panel.transform.Find("Tittle").GetComponent<Text>();
        showToggle = panel.transform.Find("ShowToggle").GetComponent<Toggle>();
        pauseOnTutorial = PlayerPrefs.GetInt("PauseOnTutorial", 1) == 1;
        pauseToggle = panel.transform.Find("PauseToggle").GetComponent<Toggle>();
        pauseToggle.isOn = pauseOnTutorial;
        player = Rewired.ReInput.players.GetPlayer(0);
    }

    public void TurnTutorialOnOff(bool toggle)
    {
        if(PChar.Char != null)
        {
            PChar.Char.showTutorial = toggle;
        }
        
        SoundSys.PlaySound(7, false);
        if (!toggle)
        {
            CloseDefinetly();
        }
    }

    public void SetPauseOnTutorial(bool mode)
    {
        pauseOnTutorial = mode;
        pauseToggle.isOn = pauseOnTutorial;
        SoundSys.PlaySound(7, false);

        // Applies the new mode at once instead of waiting for the next Open.
        if (pauseOnTutorial)
        {
            pc.BlockControls(false);
            Time.timeScale = 0f;
            PlayerPrefs.SetInt("PauseOnTutorial", 1);
        }
        else
        {
            pc.ReleaseControls(true);
            Time.timeScale = 1f;
            PlayerPrefs.SetInt("PauseOnTutorial", 0);
        }
    }
        
    private void Update()
    {
        if (state == 1)
        {
            // Time.deltaTime is scaled, so while Open has set timeScale to 0 this countdown does
            // not advance.
            timeCount -= Time.deltaTime;
            if(timeCount <= 0f)
            {
                panelBG.GetComponent<Image>().color = new Color(0f, 0.1f, 0.3f);
                state++;
                timeCount = 0.06f;
            }
        }

        // Not an else: when state 1 finishes, this block runs in the same frame and already
        // subtracts that frame's delta from the fresh 0.06.
        if (state == 2)
        {
            timeCount -= Time.deltaTime;
            if (timeCount <= 0f)
            {
                panelBG.GetComponent<Image>().color = color;
                state = 0;
            }
        }

        if (panel.activeSelf && player.GetButtonDown("UIClose"))
        {
            CloseDefinetly();
        }
    }

    private bool ShouldIgnorePause(int tutorialID)
    {
        for (int i = 0; i < ignorePauseIDs.Length; i++)
        {
            if(ignorePauseIDs[i] == tutorialID)
            {                
                return true;
            }
        }
        return false;
    }

    public void Open(int tutorialID, string tittle, string str)
    {
        // Looks up the references if Setup has not run yet.
        if(tittleText == null)
        {
            Setup();
        }
        currTutorialID = tutorialID;
        tittleText.text = tittle;
        mainText.text = str;
        // Resets the background in case an earlier flash was still in progress.
        panelBG.GetComponent<Image>().color = color;
        panel.SetActive(true);
        InterfaceFade.inst.Finish();

        if (!ShouldIgnorePause(tutorialID) && pauseOnTutorial)
        {
            pc.BlockControls(false);
            Time.timeScale = 0f;
        }

        showToggle.isOn = PChar.Char.showTutorial;
        state = 1;
        timeCount = 0.06f;

        transform.localScale = Vector3.one * SetupControl.uiScale;
    }

    public void Close()
    {
        panel.SetActive(false);
        SoundSys.PlaySound(14, false);
        pc.ReleaseControls(true);
        state = 0;
    }

    /// <summary>
    /// Unlike Close, this records the seen flag and restores normal time.
    /// </summary>
    public void CloseDefinetly()
    {
        PChar.Char.tutorialSeen[currTutorialID] = 1;

        Time.timeScale = 1f;

        Close();
    }
}
