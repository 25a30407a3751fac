/*
 * Hides the menu panel and lists save games, one slot per save index from 1 to 99 that has a file.
 * Slot objects under gamesPanel are reused or instantiated, optionally sorted newest first, and
 * unused slots are hidden.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadGameControl : MonoBehaviour
{
	public GameObject loadGameSlot;

	public Transform gamesPanel;

	private GameObject menuPanel;

	private GameData gameData;

	private void Awake()
	{
		menuPanel = transform.parent.Find("Panel").gameObject;
		gameData = GameManager.instance.GetComponent<GameData>();
	}

	private void ShowGames()
	{
		int num = 1;
		int num2 = 0;
		int num3;
		bool flag = PlayerPrefs.GetInt("SortSaveFilesByDate", 1) == 1;
		while (num < 100)
		{
			// GetSaveGameInfo reads the save chosen by this static index, so it is set before each
			// query and reset after the scan.
			GameData.gameFileIndex = num;
			if (!GameData.ExistsAnySaveFile(num))
			{
				num++;
				continue;
			}
			if (num >= gamesPanel.childCount)
			{
				UnityEngine.Object.Instantiate(loadGameSlot, gamesPanel);
			}
			SaveFileInfo saveGameInfo = gameData.GetSaveGameInfo();
			// Setup fills the slot at the next free position and returns the save date used for
			// sorting.
			DateTime value = gamesPanel.GetChild(num2).GetComponent<LoadGameSlot>().Setup(saveGameInfo, num);
			gamesPanel.GetChild(num2).gameObject.SetActive(true);
			if (flag)
			{
				// Insertion sort step: the earlier slots are already ordered, so the target moves
				// up once per earlier slot with an older date; e.g. a fourth save newer than two
				// of the three above lands at index 1.
				num3 = num2;
				for (int num4 = num2 - 1; num4 >= 0; num4--)
				{
					if (value > gamesPanel.GetChild(num4).GetComponent<LoadGameSlot>().lastSaveDateTime)
					{
						num3--;
					}
				}
				if (num3 != num2)
				{
					gamesPanel.GetChild(num2).SetSiblingIndex(num3);
				}
			}
			num2++;
			num++;
		}
		// Content height is 41 units per shown save, e.g. 5 saves give 205.
		Vector2 sizeDelta = new Vector2(gamesPanel.GetComponent<RectTransform>().sizeDelta.x, num2 * 41);
		gamesPanel.GetComponent<RectTransform>().sizeDelta = sizeDelta;
		for (int i = num2; i < gamesPanel.childCount; i++)
		{
			gamesPanel.GetChild(i).gameObject.SetActive(value: false);
		}
		// Restores the shared index to 1 after the scan changed it.
		GameData.gameFileIndex = 1;
		PlayerPrefs.SetInt("SortSaveFilesByDate", flag ? 1 : 0);
	}

	public void Open()
	{
		base.gameObject.SetActive(value: true);
		menuPanel.SetActive(value: false);
		ShowGames();
	}

	public void Close()
	{
		base.gameObject.SetActive(value: false);
		menuPanel.SetActive(value: true);
	}
}
