/*
 * Holds a hideout's saved state and generates its crew when created. The constructor sets
 * position, random rotation and hostility, then creates 2–3 characters (2–4 for type 0) whose
 * levels draw from a shared level budget, the first being the boss. RemoveAICharacter returns the
 * remaining count so the control can react once the hideout is empty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Hideout
{
    public int level;
    public HideoutType type;
    public bool hostile;
    public int centerX, centerY;
    public float yRotation;
    public bool discovered;
    public List<AICharacter> aiChars;
    [System.NonSerialized]
    public HideoutControl hideoutControl;

    public string name
    {
        get
        { return Lang.Get(5, 173 + (int)type); }
    }

    public Hideout(Coordenates crds, int newLevel, HideoutType newType)
    {
        this.centerX = crds.x;
        this.centerY = crds.y;
        this.level = newLevel;
        this.type = newType;

        this.yRotation = UnityEngine.Random.Range(1f, 359f);
        this.aiChars = new List<AICharacter>();

        int aiCount = UnityEngine.Random.Range(2, 4);
        // Type 0 is hostile and Mercenary is not; any other type keeps the default false.
        if ((int)type == 0)
        {
            aiCount = UnityEngine.Random.Range(2, 5);
            this.hostile = true;
        }
        if (type == HideoutType.Mercenary)
        {
            this.hostile = false;
        }

        // Budget example: level 6 gives 13 and a minimum of 3. The boss takes 7, leaving 6, so the
        // next member rolls Range(3, 7), which is 3 to 6.
        var currentTotalLevel = level * 2 + 1;
        var minLvlAI = level / 2;
        if (minLvlAI < 2)
            minLvlAI = 2;
        if (aiCount > currentTotalLevel)
            aiCount = currentTotalLevel;

        for (int i = 0; i < aiCount; i++)
        {
            AICharacter aiC;
            if ((int)type == 0)
            {
                aiC = new AICharacter();
            }
            else
            {
                // Non-zero types spawn mercenaries that stay without a boss and can be hired.
                aiC = new AIMercenaryCharacter();
                ((aiC as AIMercenaryCharacter)).leaveWhenNoBoss = false;
                ((aiC as AIMercenaryCharacter)).canBeHired = true;
            }

            aiC.name = this.type.ToString();
            aiC.AIType = (int)type + 1;
            if (i == 0)
            {//HIDEOUT BOSS
                aiC.level = (currentTotalLevel + 1) / 2;
                if (UnityEngine.Random.Range(1, 11) == 1)
                {
                    aiC.rank = 1;
                }
            }
            else
            {
                aiC.level = UnityEngine.Random.Range(currentTotalLevel / 2, currentTotalLevel + 1);
            }

            // The minimum is applied after the budget roll, so each member is at least minLvlAI
            // whatever budget remains.
            if (aiC.level < minLvlAI)
                aiC.level = minLvlAI;

            currentTotalLevel -= aiC.level;

            aiC.DefineShipModel(new ShipType());

            this.aiChars.Add(aiC);
        }
    }

    public int RemoveAICharacter(AICharacter aiChar)
    {
        aiChars.Remove(aiChar);
        return aiChars.Count;
    }
}
