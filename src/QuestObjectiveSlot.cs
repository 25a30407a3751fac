/*
 * Shows one row in a quest objective list. Setup fills its text and decides whether it is
 * clickable, hover toggles a highlight image, and a click on a navigable objective closes the
 * quest window and opens the galaxy map on the target sector. Only GoToSector and GoToStation
 * objectives away from the player's current location can be clickable. Validate fetches the child
 * highlight and the Text on first use, so Setup can run before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestObjectiveSlot : MonoBehaviour
{
    Image hoverImage;
    Text textObj;
    Quest quest;
    QuestObjective qObjective;
    bool interactible;

    void Start()
    {
        Validate();
        hoverImage.enabled = false;
    }

    bool AllowClick()
    {
        // Completed objectives are never clickable, whatever their type.
        if (qObjective.completed) return false;

        // Allows click if quest isn't being tracked
        if (quest.status == QStatus.NonAccepted)
        {
            // A not-accepted quest is clickable only if isStationQuest is not -1 or the quest
            // auto-accepts.
            if (QuestControl.instance.isStationQuest == -1 && !quest.autoAccept)
                return false;
        }

        TSector sector = GameData.data.GetCurrentSector();

        // Prevents slot to be clickable if it is in the same sector / station that player is in
        if (qObjective.type == QuestObjectiveType.GoToSector)
        {
            // For example, an objective sector (3, 5) while the player is in (3, 4) is clickable;
            // any other objective type falls through to false.
            if (qObjective.par1 != sector.x || qObjective.par2 != sector.y)
                return true;
        }
        if (qObjective.type == QuestObjectiveType.GoToStation)
        {
            if (StationSystem.GetStation(qObjective.par1).sectorIndex != GameData.data.currentSectorIndex)
                return true;
        }

        return false;
    }

    void Validate()
    {
        if (hoverImage == null)
        {
            hoverImage = transform.GetChild(0).GetComponent<Image>();
            textObj = GetComponent<Text>();
        }
    }

    public void Setup()
    {
        Validate();
        // The text-less overload leaves the row inert, so hover and click do nothing.
        interactible = false;
        hoverImage.enabled = false;
    }

    public void Setup(Quest quest, QuestObjective qObjective, string newText)
    {
        Validate();

        this.quest = quest;
        this.qObjective = qObjective;
        // Decided once at setup. MouseClick checks again because the player may have moved since.
        interactible = AllowClick();

        textObj.text = newText;
        if (interactible)
        {
            string toNavigateStr = Lang.Get(0, (int)UISubtitle.ToNavigate);
            textObj.text += ColorSys.infoText4 + " - <size=14>" + toNavigateStr + "</size></color>";
        }

        hoverImage.enabled = false;
    }

    public void MouseClick()
    {
        if (!interactible || !AllowClick()) return;

        TSector currSector = null;
        if (qObjective.type == QuestObjectiveType.GoToSector)
            currSector = GameData.data.GetExistingSector(qObjective.par1, qObjective.par2);
        
        if (qObjective.type == QuestObjectiveType.GoToStation)
        {
            Station station = StationSystem.GetStation(qObjective.par1);
            // The station's sectorIndex is used directly as an index into the sector list.
            currSector = GameData.data.sectors[station.sectorIndex];
        }

        QuestControl.instance.Close();
        // The map opens even if no sector was found; it is only centered when one was.
        PlayerControl.inst.CallOpenGalaxyMap();

        if (currSector != null)
        {
            GalaxyMap.instance.MoveCameraTo(currSector, true);
        }
    }
    
    public void MouseEnter()
    {
        if (!interactible) return;
        hoverImage.enabled = true;
    }

    public void MouseExit()
    {
        if (!interactible) return;
        hoverImage.enabled = false;
    }
}
