/*
 * Pairs a station quest with a reputation requirement and follow-up quests.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class StationQuest
{
	public Quest quest;

	public int requiredRep;

	public List<Quest> chainQuests = new List<Quest>();
}
