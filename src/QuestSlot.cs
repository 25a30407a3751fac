/*
 * Fills one quest list entry from a Quest and opens that quest's dialog when clicked. Setup and
 * Start both call Validate, so the child references are found on first use, even if Setup runs
 * before Start. SlotClick looks the quest up again by its stored index.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestSlot : MonoBehaviour
{
    public int questIndex;

    private GameObject imageRank1;
    private GameObject imageRank2;
    private Image imageKind;
    private Text nameText;
    private Text levelText;


    void Start()
    {
        Validate();

        transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
    }


    //>>>FUNCTIONS<<<

    //Get the references if they are missing
    void Validate()
    {
        // levelText stands in for all five references, which are always found together.
        if (levelText == null)
        {
            Transform button = transform.Find("Button");

            nameText = button.Find("QuestName").GetComponent<Text>();
            levelText = button.Find("LevelText").GetComponent<Text>();
            imageKind = button.Find("ImageKind").GetComponent<Image>();
            imageRank1 = button.Find("ImageRank1").gameObject;
            imageRank2 = button.Find("ImageRank2").gameObject;
        }
    }


    public void Setup(int newQuestIndex, Quest quest, string questName)
    {
        Validate();

        nameText.text = questName;
        questIndex = newQuestIndex;

        //Level with the difficulty color
        string color = PChar.Char.GetDifficultyColor(quest.level);
        // The color string comes first and is closed by the tag, so only the level number is
        // tinted.
        levelText.text = color + quest.level + "</color>";

        //Rank icons
        imageRank1.SetActive(quest.rank == 1);
        imageRank2.SetActive(quest.rank == 2);

        //Kind icon (hidden if there is no sprite)
        Sprite kindSprite = ObjManager.GetSprite("Sprites/" + quest.kind);
        imageKind.sprite = kindSprite;
        // A missing sprite hides the icon instead of showing an empty image.
        imageKind.gameObject.SetActive(kindSprite != null);
    }


    public void SlotClick()
    {
        // The quest is read by index at click time, so it is whatever activeQuests holds then, not
        // the Quest given to Setup.
        Quest quest = PChar.Char.activeQuests[questIndex];
        QuestControl.instance.OpenQuestDialog(quest, 1, true);
    }
}
