/*
 * Stores a quest reference code and a play-time threshold. VerifyQuestTrigger opens that quest's
 * dialog once total play time reaches the threshold and returns whether it did.
 */
using UnityEngine;

[System.Serializable]
public class QuestTriggerData
{
    public int refCode;    
    public float timeToEnable;

    public QuestTriggerData(int newRefCode, float delay)
    {
        refCode = newRefCode;
        timeToEnable = delay;
    }

	public bool VerifyQuestTrigger()
	{
		if (GameData.timePlayed >= timeToEnable)
        {
            Quest quest = QuestDB.GetQuestRef(refCode);
            QuestControl.instance.OpenQuestDialog(quest, 0, false);

			return true;
		}

		return false;
	}
}
