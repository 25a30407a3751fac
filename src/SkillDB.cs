/*
 * Defines skill assets and a static registry that loads them from the Skills resources folder,
 * numbers them and renders their descriptions. SkillDB loads lazily on first use and gives each
 * skill an id from its load position. It fills each skill's name and description from the language
 * table at entries 2·id and 2·id+1, and ApplyLanguage refreshes those two strings later.
 * Skill.GetString turns a description template into display text for a given point count,
 * resolving prerequisite skill names through SkillDB.GetSkill.
 */
using System.Collections.Generic;
using UnityEngine;
[CreateAssetMenuAttribute(menuName = "Objects/Skill")]
public class Skill : ScriptableObject
{
	public int id;
	public string refSkillName;
	[TextAreaAttribute]
	public string refDescription;
	public bool percentage;
	public Sprite sprite;
	public SkillTree skillTree;
	public List<SkillPreReq> preReq;
	public PreReqMode preReqMode;
	public float mod = 1f;
	public int maxPoints = 1;
	public int exclusiveGroup = -1;
	[HideInInspector]
	public string skillName;
	[HideInInspector]
	public string description;
	/// <summary>
	/// Builds the tooltip: the name with points out of maxPoints, the description with its
	/// placeholders filled, prerequisites coloured by whether PChar.VerifyPreReq passes, and a note
	/// when the skill has an exclusive group.
	/// </summary>
	public string GetString(int points) {
		string text = "";
		text = text + "<b>" + ColorSys.cyan + skillName + "</color></b><size=14> (";
		text = text + points + "/" + maxPoints + ")\n\n\n";
		// A mod of 0 shows the description as written, with no placeholder substitution.
		if (mod == 0f) {
			text = text + ColorSys.infoText2 + description + "</color>";
		} else {
			float num = mod;
			float num2 = mod * 2f;
			float num3 = mod * 4f;
			float num4 = 1f;
			float num5 = 2f;
			float num6 = 3f;
			// At zero points the placeholders preview the one-point values; otherwise they scale
			// with points. With mod 2 and 3 points, <par1> becomes 6, <par1x2> 12, <par1x4> 24,
			// <points> 3, <par2> 6 and <par3> 9.
			if (points != 0) {
				num = mod * (float)points;
				num2 = mod * (float)points * 2f;
				num3 = mod * (float)points * 4f;
				num4 = (float)points;
				num5 = (float)(points * 2);
				num6 = (float)(points * 3);
			}
			// Only <par1> is scaled for percentages; the x2 and x4 variants stay unscaled.
			if (percentage) {
				num *= 100f;
			}
			string text2 = description.Replace("<par1>", "<b>" + num.ToString("0.#") + "</b>");
			text2 = text2.Replace("<par1x2>", "<b>" + num2.ToString("0") + "</b>");
			text2 = text2.Replace("<par1x4>", "<b>" + num3.ToString("0") + "</b>");
			text2 = text2.Replace("<points>", "<b>" + num4.ToString("0") + "</b>");
			text2 = text2.Replace("<par2>", "<b>" + num5.ToString("0") + "</b>");
			text2 = text2.Replace("<par3>", "<b>" + num6.ToString("0") + "</b>");
			text2 = text2.Replace("<par3>", "<b>" + num6.ToString("0") + "</b>");
			text = text + ColorSys.infoText2 + text2;
			// Multi-point skills shown at zero points get an extra language line after the preview
			// values.
			if (points == 0 && maxPoints > 1) {
				text = text + " " + Lang.Get(5, 121) + "</color>";
			} else {
				text += "</color>";
			}
		}
		if (preReq.Count > 0) {
			text = text + "\n\n" + Lang.Get(5, 117) + ":\n";
			string text3 = "";
			for (int i = 0; i < preReq.Count; i++) {
				if (preReq[i].type == PreReqType.Skill) {
					text3 = SkillDB.GetSkill(preReq[i].skillID).skillName;
				} else {
					text3 = Lang.Get(0, 78 + preReq[i].skillID);
				}
				if (PChar.VerifyPreReq(id, i)) {
					text = text + ColorSys.infoText2 + text3 + " " + preReq[i].qnt;
				} else {
					text = text + ColorSys.infoNeg + text3 + " " + preReq[i].qnt;
				}
				// Between prerequisites, the preReqMode enum name is printed as the joining word.
				if (i + 1 < preReq.Count) {
					text = text + " </color>" + ColorSys.infoText2 + preReqMode + " </color>";
				} else {
					text += "</color>";
				}
			}
		}
		if (exclusiveGroup >= 0) {
			text = text + ColorSys.infoText2 + "\n" + Lang.Get(5, 12) + "</color>";
		}
		return text + "\n</size>";
	}
}
public class SkillDB {
	public static List<Skill> skills;
	public const int numSkills = 49;
	public const int numExclusiveGroup = 6;
	public static List<Skill> Skills {
		get {
			if (skills == null) {
				ValidateDatabase();
				return skills;
			}
			return skills;
		}
	}
	private static void ValidateDatabase() {
		if (skills == null) {
			skills = new List<Skill>();
			LoadDatabase();
		}
	}
	public static void ApplyLanguage() {
		ValidateDatabase();
		for (int i = 0; i < skills.Count; i++) {
			skills[i].skillName = Lang.Get(8, skills[i].id * 2);
			skills[i].description = Lang.Get(8, skills[i].id * 2 + 1);
		}
	}
	/// <summary>
	/// Ids follow the array order returned by LoadAll, and the list stores an Instantiate copy of
	/// each asset. The name and description set beforehand carry into the copy, and later
	/// ApplyLanguage edits change only the copies.
	/// </summary>
	private static void LoadDatabase() {
		Skill[] array = Resources.LoadAll<Skill>("Skills");
		for (int i = 0; i < array.Length; i++) {
			if (!skills.Contains(array[i])) {
				array[i].id = i;
				array[i].skillName = Lang.Get(8, array[i].id * 2);
				array[i].description = Lang.Get(8, array[i].id * 2 + 1);
				skills.Add(Object.Instantiate(array[i]));
			}
		}
	}
	/// <summary>
	/// Linear search by id; returns null when no skill has that id.
	/// </summary>
	public static Skill GetSkill(int id) {
		ValidateDatabase();
		for (int i = 0; i < skills.Count; i++) {
			if (skills[i].id == id) {
				return skills[i];
			}
		}
		return null;
	}
	public static int GetSkillQuantity() {
		ValidateDatabase();
		return skills.Count;
	}
	/// <summary>
	/// Builds two lines for the passive. The first line uses the PassiveLimited value in cases 1, 2
	/// and 4 and the raw level in cases 0 and 3, and the second always uses the raw level times 3.
	/// At level 4, case 0 passes 20 and 12, and any other id returns an empty string.
	/// </summary>
	public static string GetPassiveString(int passiveID) {
		string result = "";
		int num = PChar.Char.passive[passiveID];
		int num2 = PChar.Char.PassiveLimited(passiveID);
		switch (passiveID) {
		case 0:
			result = Lang.Get(5, 44, (num * 5).ToString()) + "\n" + Lang.Get(5, 45, (num * 3).ToString());
			break;
		case 1:
			result = Lang.Get(5, 46, num2.ToString(), 15) + "\n" + Lang.Get(5, 47, (num * 3).ToString());
			break;
		case 2:
			result = Lang.Get(5, 48, (num2 * 2).ToString(), 30) + "\n" + Lang.Get(5, 49, (num * 3).ToString());
			break;
		case 3:
			result = Lang.Get(5, 50, (num * 3).ToString()) + "\n" + Lang.Get(5, 51, (num * 3).ToString());
			break;
		case 4:
			result = Lang.Get(5, 52, (num2 * 3).ToString(), 45) + "\n" + Lang.Get(5, 53, (num * 3).ToString());
			break;
		}
		return result;
	}
}
