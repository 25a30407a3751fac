using UnityEngine;
using UnityEngine.UI;

public class ChooseRewardSlot : MonoBehaviour
{
    public QuestReward reward;
    public int rewardIndex;

    private Sprite sprite;

    private GenericCargoItem genItem;
    private GenericCargoItem genItem2;

    private Tooltip tooltip;
    private Tooltip tooltip2;

    private QuestControl questControl;
    private GameObject hoverImage;
    private SpaceShip playerSS;

    private bool canClick;

    /// <summary>
    /// Expects the QuestControl three parents up, plus sibling canvas tooltips and a "HoverImage"
    /// child.
    /// </summary>
    private void Awake()
    {
        tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
        tooltip2 = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip2").GetComponent<Tooltip>();
        questControl = transform.parent.parent.parent.GetComponent<QuestControl>();
        playerSS = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>();
        hoverImage = transform.Find("HoverImage").gameObject;
        hoverImage.SetActive(false);
    }

    public void Setup(bool newCanClick)
    {
        // These are looked up again in case Setup runs before Awake.
        if (hoverImage == null) { hoverImage = transform.Find("HoverImage").gameObject; }
        if (playerSS == null) { playerSS = GameObject.FindGameObjectWithTag("Player").GetComponent<SpaceShip>(); }

        hoverImage.SetActive(false);

        Image rewardImage = transform.GetChild(0).GetComponent<Image>();
        Text quantityText = transform.GetChild(1).GetComponent<Text>();
        quantityText.text = "";

        // Rewards that are not items keep rarity frame 1.
        Color rarityColor = ColorSys.colItemRarityFrame[1];

        canClick = newCanClick;
        // Both items are cleared so a reused slot does not show the previous reward's tooltip.
        genItem = null;
        genItem2 = null;

        if(reward.type == QuestRewardType.Credits)
        {
            Item credits = ItemDB.GetItem(0);
            rewardImage.sprite = credits.sprite;
            sprite = credits.sprite;

            // par1 holds the credit amount. A count is shown only above 1.
            if(reward.par1 > 1)
            {
                quantityText.text = "x" + reward.par1;
            }
        }

        // This range relies on the enum order from Weapon through Spaceship.
        if (reward.type >= QuestRewardType.Weapon && reward.type <= QuestRewardType.Spaceship)
        {
            int quantity = 1;

            // This is the blueprint case. par2 and par3 build the blueprint, and the quantity
            // stays 1.
            if(reward.type == QuestRewardType.Item && reward.par1 == 8)
            {
                CI_Data_Blueprint blueprint = new CI_Data_Blueprint(reward.par2, reward.par3);
                genItem = new GenericCargoItem(CargoItemType.Item, 54, 1, null, playerSS.stats.modelData, null, blueprint);
            }
            else
            {
                // Get the required item/s
                genItem = new GenericCargoItem((int)reward.type, reward.par1, reward.par2, null, playerSS.stats.modelData); // Give the generic the richest mod data

                // Show quantity if bigger than 1
                if (reward.par3 > 1)
                {
                    // For other items par3 is the quantity.
                    quantity = reward.par3;
                }
            }

            rewardImage.sprite = genItem.sprite;
            sprite = genItem.sprite;

            // Frame color
            rarityColor = ColorSys.colItemRarityFrame[genItem.rarityFrameColor];

            // Show quantity after in the rewardImage text if bigger than 1
            if (quantity > 1)
            {
                quantityText.text = "x" + reward.par3;
            }

            // This is used for equipment and ship model. If they give a reward, it's going to be a new one, not comparable to the existing ones.
            if (reward.type != QuestRewardType.Equipment && reward.type != QuestRewardType.Spaceship)
            {
                genItem2 = null;
            }
        }

        if (reward.type == QuestRewardType.Knowledge)
        {
            // par1 indexes the knowledge icons and par2 is the amount shown.
            Sprite knowledgeSprite = GameManager.instance.knowledgeIcons[reward.par1];
            rewardImage.sprite = knowledgeSprite;

            if (reward.par2 > 1)
            {
                quantityText.text = "x" + reward.par2;
            }

            sprite = knowledgeSprite;

            genItem2 = null;
        }

        if(reward.type == QuestRewardType.Perk)
        {
            Perk perk = PerkDB.Get(reward.par1);
            rewardImage.sprite = perk.image;
            sprite = perk.image;
            genItem2 = null;
        }

        // Set the rarity color
        GetComponent<Image>().color = rarityColor;
    }

    // Called on click
    public void Click()
    {
        // After the MessageBox clik goes here. If the player has accepted the quest and can choose a reward, then it's time.
        if (canClick)
        {
            // Complete the quest and get the rewards.
            questControl.CompleteQuest(rewardIndex);

            // Halt tooltip and selector
            SlotMouseExit();
        }
    }

    public void SlotMouseEnter()
    {
        // Credits have no genItem, so they only show the hover frame.
        if (genItem != null || reward.type == QuestRewardType.Perk || reward.type == QuestRewardType.Knowledge)
        {
            ActivateTooltip();
        }

        hoverImage.SetActive(true);
    }

    public void SlotMouseExit()
    {
        DeactivateTooltip();

        hoverImage.SetActive(false);
    }

    public void ActivateTooltip()
    {
        switch (reward.type)
        {
            case QuestRewardType.Equipment:

                // Get the equipment if it has been already installed to show it to the player

                InstalledEquipment ie = GameData.data.spaceShipData.GetUniqueEquipmentInstalled(EquipmentDB.GetEquipment(reward.par1), true);

                // The player already has it
                if (ie != null)
                {
                    genItem2 = new GenericCargoItem(2, ie.equipmentID, ie.rarity, null, playerSS.stats.modelData, playerSS);
                }
                else
                {
                    // The player doesn't have it - Let the player know in the tooltip
                    genItem2 = null;
                }

                break;

            case QuestRewardType.Spaceship:

                // You do have your own spaceship class, right? :)
                genItem2 = new GenericCargoItem(4, playerSS.stats.modelData.id, playerSS.stats.modelData.rarity, null, null, playerSS);

                break;

            case QuestRewardType.Perk:

                Perk perk = PerkDB.Get(reward.par1);
                tooltip.sprite = perk.image;
                tooltip.showExtras = false;
                tooltip.showImageText = false;
                tooltip.ShowItem("               " + perk.GetString(false), false, false);
                tooltip.ShowExtras(perk.GetLockState(), perk.GetPerkTypeString());

                // Perk and knowledge tooltips return early because they use only the first tooltip
                // and skip the shared item display.
                return;

            case QuestRewardType.Knowledge:

                // Each knowledge entry has three strings starting at 87, so knowledge 2 uses
                // string 93.
                string knowledgeTitle = Lang.Get(0, 87 + (reward.par1 * 3)); // knowledge id * 3 strings each + initial id
                tooltip.showExtras = false;
                tooltip.showImageText = false;
                tooltip.sprite = sprite;
                tooltip.ShowItem("               " + knowledgeTitle + '\n', false, false);
                tooltip.ShowExtras("", ColorSys.infoText2 + "<b>" + Lang.Get(0, 75) + "</b></color>");

                return;

            default:
                break;
        }

        Tooltip.ShowTooltipGlobal(genItem, genItem2, tooltip, tooltip2);
    }

    public void DeactivateTooltip()
    {
        if (tooltip != null)
        {
            tooltip.gameObject.SetActive(false);
        }

        if (tooltip2 != null)
        {
            tooltip2.gameObject.SetActive(false);
        }
    }
}
