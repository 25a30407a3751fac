/*
 * Shows one quest entry in a station's quest list. Setup fills the name, requirement, level, rank
 * icons and kind icon from a Quest and stores its index. A click passes that index to the
 * DockingUI four levels up. Validate caches all references on first use, so Setup and SlotClick
 * work even before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class StationQuestSlot : MonoBehaviour
{
    public int stationQuestIndex;
    private DockingUI dockingUI;
    private GameObject imageRank1, imageRank2;
    private Image imageKind;
    private Text levelText, questName, requirement;    

    void Start()
    {
        Validate();
        // Hides the first child of the first child when the slot starts.
        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);        
    }

    void Validate()
    {
        if(dockingUI == null)
        {
            // Depends on the slot sitting exactly four parents below the DockingUI object.
            dockingUI = transform.parent.parent.parent.parent.GetComponent<DockingUI>();
            questName = transform.Find("Button").Find("QuestName").GetComponent<Text>();
            requirement = transform.Find("Button").Find("Requirement").GetComponent<Text>();
            levelText = transform.Find("Button").Find("LevelText").GetComponent<Text>();
            imageKind = transform.Find("Button").Find("ImageKind").GetComponent<Image>();
            imageRank1 = transform.Find("Button").Find("ImageRank1").gameObject;
            imageRank2 = transform.Find("Button").Find("ImageRank2").gameObject;
        }
    }

    public void Setup(int questIndex, Quest quest)
    {
        Validate();
        stationQuestIndex = questIndex;

        questName.text = QuestDB.NameFull(quest, false, false);
        requirement.text = QuestDB.GetRequirementString(quest);
        levelText.text = quest.level.ToString();

        // Rank 1 and rank 2 each show their own icon; any other rank shows neither.
        imageRank1.SetActive(quest.rank == 1);
        imageRank2.SetActive(quest.rank == 2);

        // Builds the sprite path from the kind's text after "Sprites/"; if no sprite is found, the
        // icon is hidden.
        Sprite spr = ObjManager.GetSprite("Sprites/" + quest.kind.ToString());
        imageKind.sprite = spr;
        imageKind.gameObject.SetActive(spr != null);
    }

    public void SlotClick()
    {
        Validate();
        // Sends the index stored by the last Setup, not the Quest object.
        dockingUI.OpenStationQuest(stationQuestIndex);
    }
}
