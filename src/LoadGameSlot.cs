/*
 * Fills one row of the load-game list from a SaveFileInfo and passes load and delete requests to
 * the MenuControl four parents up. The list builder calls Setup with the file's index and gets
 * back the save time, so it can order the rows. When a row is clicked, it writes its index into
 * the static GameData.gameFileIndex before asking MenuControl to confirm the load or delete the
 * save. That is how the chosen file reaches those calls.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LoadGameSlot : MonoBehaviour
{
    public int gameFileIndex;

    public DateTime lastSaveDateTime;

    private MenuControl menuControl;

    private GameObject hoverPanel;

    private void Start()
    {
        menuControl = transform.parent.parent.parent.parent.GetComponent<MenuControl>();

        hoverPanel = transform.Find("Panel").Find("HoverPanel").gameObject;
    }

    // Returns date time so savefiles can be sorted and ran chronologically
    public DateTime Setup(SaveFileInfo gameInfo, int fileIndex)
    {
        gameFileIndex = fileIndex;
        string charName = "<b>" + gameInfo.charName + "</b>";
        string charLevelString = gameInfo.level.ToString();
        // A level of -1 is shown as a question mark instead of a number.
        if (gameInfo.level == -1)
            charLevelString = "?";
        transform.Find("Panel").Find("GameName").GetComponent<Text>().text = charName + " - " + Lang.Get(5, 41) + " <b>" + charLevelString + "</b>";
        transform.Find("Panel").Find("ShipPortrait").GetChild(0).GetChild(0).GetComponent<Image>().sprite = ShipDB.GetModel(gameInfo.shipModelID).image;
        Sprite diffSpr = ObjManager.GetSprite("Sprites/fist");
        // Difficulty -1 and 1 each get their own icon; any other value keeps the default sprite.
        if (gameInfo.difficulty == -1)
            diffSpr = ObjManager.GetSprite("Sprites/gold_bag");
        if (gameInfo.difficulty == 1)
            diffSpr = ObjManager.GetSprite("Sprites/skull");
        transform.Find("Panel").Find("DifficultyImage").GetChild(0).GetComponent<Image>().sprite = diffSpr;
        Text gameVersionText = transform.Find("Panel").Find("GameVersion").GetComponent<Text>();
        gameVersionText.text = GameData.GetVersionText(gameInfo.version, false);
        Text gameModeText = transform.Find("Panel").Find("GameMode").GetComponent<Text>();
        if (gameInfo.gameMode == 0)
            gameModeText.text = ColorSys.silver + GameOptions.GetGameMode(0) + "</color>";
        if (gameInfo.gameMode == 1)
            gameModeText.text = GameOptions.GetGameMode(1) + " - " + Lang.Get(0, 291, gameInfo.arenaWave);
        if (gameInfo.gameMode == 2)
            gameModeText.text = ColorSys.silver + GameOptions.GetGameMode(2) + "</color>";
        if (gameInfo.permadeath)
            gameModeText.text += ColorSys.silver + " - </color>" + ColorSys.infoNeg + Lang.Get(0, 347) + "</color>";
        Text timePlayed = transform.Find("Panel").Find("TimePlayed").GetComponent<Text>();
        string timePlayedString = "??";
        // Play time is treated as seconds. Under an hour it shows whole minutes (1800 becomes 30);
        // from an hour on it shows hours with one decimal (5400 becomes 1.5). Zero shows question
        // marks, and a negative value leaves the text unchanged.
        if (gameInfo.timePlayed == 0f)
            timePlayed.text = Lang.Get(5, 225, "??");
        if (gameInfo.timePlayed > 0f && gameInfo.timePlayed < 3600f)
        {
            timePlayedString = (gameInfo.timePlayed / 60f).ToString("0");
            timePlayed.text = Lang.Get(5, 224, timePlayedString);
        }
        if (gameInfo.timePlayed >= 3600f)
        {
            timePlayedString = (gameInfo.timePlayed / 3600f).ToString("0.0");
            timePlayed.text = Lang.Get(5, 225, timePlayedString);
        }
        // Saves from an older version, or with version 0, get the neutral color; current ones get
        // the info color.
        if (gameInfo.version == 0f || gameInfo.version < GameData.currVersion)
            gameVersionText.color = ColorSys.colNeutral;
        else
            gameVersionText.color = ColorSys.colInfoText3;

        lastSaveDateTime = gameInfo.lastSaveDateTime;
        return lastSaveDateTime;
    }

    public void MouseEnter()
    {
        hoverPanel.SetActive(true);
    }

    public void MouseExit()
    {
        hoverPanel.SetActive(false);
    }

    public void CallLoadGame()
    {
        // Indexes of 0 and below are ignored. A valid index is stored globally first, because the
        // confirm dialog and the delete call take no index argument.
        if (gameFileIndex > 0)
        {
            GameData.gameFileIndex = gameFileIndex;
            menuControl.OpenConfirmLoadGameDialog();
        }
    }

    public void CloseConfirmLoadGameDialog()
    {
        menuControl.CloseConfirmLoadGameDialog();
    }

    public void CallDeleteGame()
    {
        if (gameFileIndex > 0)
        {
            GameData.gameFileIndex = gameFileIndex;
            menuControl.DeleteSaveGame();
        }
    }
}
