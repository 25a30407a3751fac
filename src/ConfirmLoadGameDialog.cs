/*
 * Dialog for choosing between the normal save and the autosave. Open first caches its panel and
 * buttons, then CheckEnableSaveButtons checks each save file by switching GameData's save type and
 * testing fullSaveGamePath, showing a button for each file found. Outside a running game, if
 * exactly one file exists it loads that file at once and the panel never opens. A button choice
 * calls MenuControl.PrepareLoadGame, passing true for the normal save, then closes the panel.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class ConfirmLoadGameDialog : MonoBehaviour
{
    private MenuControl menuControl;
    private GameObject mainPanel;
    private GameObject btnNormalSave;
    private GameObject btnAutoSave;

    /// <summary>
    /// Runs its lookups only once, guarded by menuControl being null, and starts with the panel
    /// hidden.
    /// </summary>
    private void Validate()
    {
        if (menuControl == null)
        {
            menuControl = transform.parent.GetComponent<MenuControl>();
            mainPanel = transform.Find("Panel").gameObject;
            btnNormalSave = mainPanel.transform.Find("BtnNormalSave").gameObject;
            btnAutoSave = mainPanel.transform.Find("BtnAutoSave").gameObject;
            mainPanel.SetActive(false);
        }
    }

    public void Open()
    {
        Validate();
        if (CheckEnableSaveButtons(!GameManager.instance.inGame))
        {
            return;
        }

        // Centres the dialog horizontally while keeping the mouse's height.
        Vector3 pos = Input.mousePosition;
        pos.x = Screen.width / 2;
        this.transform.position = pos;
        mainPanel.SetActive(true);
    }

    /// <summary>
    /// Returns true only when it has already started a load. It leaves GameData on save type 1.
    /// When only one file exists its button gets text 275; otherwise the buttons get 415 and 416.
    /// When both exist, the button that GetSaveGameInfo reports as the most recent gets an extra
    /// note.
    /// </summary>
    private bool CheckEnableSaveButtons(bool autoLoadIfOnlyOneAvailable)
    {
        GameData.SetSaveType(0);
        bool fileExist = File.Exists(GameData.fullSaveGamePath);
        btnNormalSave.SetActive(fileExist == true);
        GameData.SetSaveType(1);
        bool fileExist2 = File.Exists(GameData.fullSaveGamePath);
        btnAutoSave.SetActive(fileExist2 == true);
        
        if (fileExist == true && fileExist2 == false)
        {
            btnNormalSave.GetComponentInChildren<Text>().text = Lang.Get(0, 275);
            if (autoLoadIfOnlyOneAvailable)
            {
                CallLoadGame(0);
                return true;
            }
        }
        else
        {
            btnNormalSave.GetComponentInChildren<Text>().text = Lang.Get(0, 415);
        }
        if (fileExist == false && fileExist2 == true)
        {
            btnAutoSave.GetComponentInChildren<Text>().text = Lang.Get(0, 275);
            if (autoLoadIfOnlyOneAvailable)
            {
                CallLoadGame(1);
                return true;
            }
        }
        else
        {
            btnAutoSave.GetComponentInChildren<Text>().text = Lang.Get(0, 416);
        }

        if (fileExist == true && fileExist2 == true)
        {
            SaveFileInfo info = GameManager.instance.GetComponent<GameData>().GetSaveGameInfo();
            string s = ColorSys.infoText2 + " <size=14>" + Lang.Get(0, 417) + "</size></color>";
            if (info.recentSaveType == 0)
            {
                btnNormalSave.GetComponentInChildren<Text>().text += s;
            }
            if (info.recentSaveType == 1)
            {
                btnAutoSave.GetComponentInChildren<Text>().text += s;
            }
        }
        return false;
    }

    public void CallLoadGame(int mode)
    {
        menuControl.PrepareLoadGame(mode == 0);
        Close();
    }

    public void Close()
    {
        mainPanel.SetActive(false);
    }
}
