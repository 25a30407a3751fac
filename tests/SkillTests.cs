using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Skill tree: SkillDB reads Resources/Skills, the skill slots open a skill only once its prerequisites are met.
public class SkillTests : GameTest
{
    static readonly Color Disabled = new Color(0.25f, 0.25f, 0.25f, 0.8f); // SkillSlot's colour for a locked skill

    static SkillSlot Slot(int skillID)
    {
        var go = new GameObject("Skill" + skillID);
        // The slot is built inactive and switched on only after its child images exist, so
        // SkillSlot wakes with them in place.
        go.SetActive(false);
        go.AddComponent<Image>();
        new GameObject("Sprite").AddComponent<Image>().transform.SetParent(go.transform);
        var points = new GameObject("Points");
        points.AddComponent<Image>();
        points.transform.SetParent(go.transform);
        new GameObject("Text").AddComponent<Text>().transform.SetParent(points.transform);
        var slot = go.AddComponent<SkillSlot>();
        slot.skillReference = SkillDB.GetSkill(skillID);
        go.SetActive(true);
        return slot;
    }

    [Fact]
    public void ASkillSlotStaysLockedUntilItsPrerequisiteIsLearned()
    {
        PChar.Char = new PlayerCharacter("Player");
        var canvas = new GameObject("MainCanvas") { tag = "MainCanvas" };
        var tip = new GameObject("Tooltip");
        tip.SetActive(false);
        tip.AddComponent<Tooltip>();
        tip.transform.SetParent(canvas.transform);
        SkillSlot root = Slot(0), next = Slot(1);   // skill 1 needs 2 points in skill 0
        PlayerLoop.RunFrame();

        // This is the count of skills SkillDB found under Resources/Skills.
        Assert.Equal(49, SkillDB.GetSkillQuantity());
        Assert.NotEqual(Disabled, root.GetComponent<Image>().color);
        Assert.Equal(Disabled, next.GetComponent<Image>().color);

        PChar.Char.SK[0] = 1;                       // one point is not enough
        // Changing SK does not refresh a slot. Its colour changes only when UpdateScreen runs.
        next.UpdateScreen();
        Assert.Equal(Disabled, next.GetComponent<Image>().color);
        PChar.Char.SK[0] = 2;
        foreach (SkillSlot s in SkillSlot.listSlots) s.UpdateScreen();   // as SlotMouseClick refreshes every slot
        Assert.NotEqual(Disabled, next.GetComponent<Image>().color);
        Assert.Empty(PlayerLoop.exceptions);
    }

    [Fact]
    public void PrerequisiteModesTreesAndExclusiveGroups()
    {
        PChar.Char = new PlayerCharacter("Player");
        // skill 2: 3 points in skill 0 OR 2 points in the Combat tree
        Assert.False(PChar.VerifyPreReq(2));
        PChar.Char.SK[10] = 1; PChar.Char.SK[11] = 1;   // two Combat skills (ids 10-19)
        Assert.True(PChar.VerifyPreReq(2));
        // With 0 as the second argument, the Combat tree points alone do not pass. With 1 they do.
        Assert.False(PChar.VerifyPreReq(2, 0));
        Assert.True(PChar.VerifyPreReq(2, 1));

        // skill 3: 1 point in skill 0 AND 1 point in skill 1
        PChar.Char.SK[0] = 1;
        Assert.False(PChar.VerifyPreReq(3));
        PChar.Char.SK[1] = 1;
        Assert.True(PChar.VerifyPreReq(3));

        // skills 3 and 4 share exclusive group 0: once one is taken the other closes
        Assert.True(PChar.VerifyPreReq(4));
        // Setting the group closes skill 3 too, even though its points are already met.
        PChar.Char.exclusiveGroup[0] = 1;
        Assert.False(PChar.VerifyPreReq(4));
        Assert.False(PChar.VerifyPreReq(3));
    }
}
