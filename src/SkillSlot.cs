/*
 * Controls one button in the skill tree. Each slot adds itself to the static listSlots in Start,
 * so a purchase in any slot can refresh all slots, because a new point may meet another skill's
 * prerequisites. UpdateScreen uses the player's points and prerequisites to decide whether the
 * slot is enabled and which color it shows. The mouse handlers switch to the hover color and drive
 * the shared tooltip.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SkillSlot : MonoBehaviour
{
    public Skill skillReference;
    /// <summary>
    /// Shared by all slots; it holds the slots whose Start has run.
    /// </summary>
    public static List<SkillSlot> listSlots;
    public Image preReqBar;

    private bool started = false;
    private GameObject pointsObj;
    private Image baseImg, spriteImg;
    private Color currColor;
    private Color baseColor;
    private Color disableColor = new Color(0.25f, 0.25f, 0.25f, 0.8f);
    private Color hoverColor = new Color(0.5f, 1f, 1f, 1f);
    private Skill skill;
    private Tooltip tooltip;
    private bool slotEnabled;

    private void Awake()
    {
        // Slots loaded together run all their Awake calls before any Start, so the list from an
        // earlier tree is cleared before the new slots add themselves.
        if(listSlots != null)
        {
            listSlots.Clear();
        }
    }

    private void Start()
    {
        baseImg = GetComponent<Image>();
        spriteImg = transform.Find("Sprite").GetComponent<Image>();
        pointsObj = transform.Find("Points").gameObject;
        baseColor = GetComponent<Image>().color;
        tooltip = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Tooltip").GetComponent<Tooltip>();
        // skillReference supplies only the ID; the full skill data comes from SkillDB.
        skill = SkillDB.GetSkill(skillReference.id);

        if(skill.sprite != null)
        {
            spriteImg.sprite = skill.sprite;
        }

        UpdateScreen();

        // Set only after the first UpdateScreen. OnEnable runs before Start on first activation,
        // so this keeps it from refreshing before the references are filled.
        started = true;

        if (listSlots == null)
        {
            listSlots = new List<SkillSlot>();
        }

        listSlots.Add(this);
    }

    public void UpdateScreen()
    {
        // The slot is enabled when the skill has no prerequisites, when they are met, or when
        // points are already spent in it, so an owned skill stays lit.
        if (skill.preReq.Count == 0)
        {
            slotEnabled = true;
            currColor = baseColor;
        }
        else if (PChar.VerifyPreReq(skillReference.id) || PChar.Char.SK[skillReference.id] > 0)
        {
            //enable
            slotEnabled = true;
            currColor = baseColor;
            if (preReqBar)
            {
                preReqBar.color = baseColor;
            }            
        }
        else
        {
            //disable
            slotEnabled = false;
            currColor = disableColor;
            if (preReqBar)
            {
                preReqBar.color = disableColor;
            }
            PaintColors(false);
        }

        UpdatePoints();
        PaintColors(false);
    }

    private void OnEnable()
    {
        if(started)
        {
            UpdateScreen();
        }
    }

    public void SlotMouseClick()
    {
        // Buys a point only if the player has points left, the slot is enabled, the left button
        // was released this frame and the skill is below its maximum.
        if(PChar.Char.skillPoints > 0 && slotEnabled && Input.GetMouseButtonUp(0) && PChar.Char.SK[skillReference.id] < skill.maxPoints)
        {
            PChar.AddSkillPoint(skillReference.id);

            if(skill.exclusiveGroup >= 0)
            {
                // Marks the skill's exclusive group as taken.
                PChar.Char.exclusiveGroup[skill.exclusiveGroup] = 1;
            }

            // Refreshes every registered slot, since this point may unlock other skills.
            for(int i = 0; i < listSlots.Count; i++)
            {
                listSlots[i].UpdateScreen();
            }

            ActivateTooltip();
            // UpdateScreen painted the base colors, so the hover color is applied again while the
            // cursor is still over the slot.
            PaintColors(true);
        }        
    }

    private void UpdatePoints()
    {
        // Example with maxPoints 3: 0 points hides the counter, 1 or 2 show it in green, and 3
        // shows it in cyan.
        pointsObj.transform.Find("Text").GetComponent<Text>().text = PChar.Char.SK[skillReference.id].ToString();
        if(PChar.Char.SK[skillReference.id] > 0)
        {
            pointsObj.transform.Find("Text").GetComponent<Text>().color = Color.green;
            if(PChar.Char.SK[skillReference.id] == skill.maxPoints)
            {
                pointsObj.transform.Find("Text").GetComponent<Text>().color = Color.cyan;
            }
            pointsObj.SetActive(true);
        }
        else
        {
            pointsObj.SetActive(false);
        }
    }

    private void PaintColors(bool hover)
    {
        if (hover)
        {
            baseImg.color = hoverColor;
            spriteImg.color = hoverColor;
            pointsObj.GetComponent<Image>().color = hoverColor;
        }
        else
        {
            baseImg.color = currColor;
            spriteImg.color = currColor;
            pointsObj.GetComponent<Image>().color = currColor;
        }
    }

    public void SlotMouseEnter()
    {
        if (slotEnabled)
        {
            PaintColors(true);
        }
        ActivateTooltip();
    }

    public void SlotMouseExit()
    {
        PaintColors(false);
        DeactivateTooltip();
    }

    public void ActivateTooltip()
    {
        tooltip.sprite = skill.sprite;

        // The run of spaces is added in front of the text only when the tooltip has a sprite.
        string msg = "               ";

        if (tooltip.sprite == null)
        {
            msg = "";
        }

        int points = PChar.Char.SK[skillReference.id];

        tooltip.showExtras = false;
        tooltip.showImageText = false;
        tooltip.ShowItem(msg + skill.GetString(points), false, false);
    }

    public void DeactivateTooltip()
    {
        // The null check covers an exit that happens before Start has filled tooltip.
        if (tooltip != null)
        {
            tooltip.gameObject.SetActive(false);
        }
    }
}
