/*
 * Polls the SpaceShip on the same object twice a second and, the first time its health falls below
 * a fraction of baseHP, triggers a one-time defeat response. That response can add a deed, drop
 * special loot, run a defeat action and complete an active quest. The executed flag keeps these
 * effects from repeating.
 */
using UnityEngine;

public class NPCDefeatVerify : MonoBehaviour
{
    private SpaceShip targetSS;
    public float HPthreashold = 0.3f;
    public NPCDefeatedAction actionWhenDefeated;
    public int questIDtoComplete = -1;
    public string deedToAddOnDefeat = "";
    public int dropSpecialLootQnt = 0;
    public LootStruct drop;
    public bool executed = false;

    void Awake ()
    {
        targetSS = transform.GetComponent<SpaceShip>();
        // First check runs 0.5 s after Awake, then every 0.5 s.
        InvokeRepeating("VerifyNPCDefeated", 0.5f, 0.5f);
    }

    void VerifyNPCDefeated ()
    {
        if (targetSS == null)
            return;

        // With the default 0.3 and baseHP 200 this fires once health drops below 60; an empty deed
        // name adds no deed.
        if (!executed && targetSS.currHP < (targetSS.baseHP * HPthreashold)) {
            if (deedToAddOnDefeat != "") {
                GameData.data.AddDeed(deedToAddOnDefeat);
            }
            DropSpecialLoot();
            ExecuteDefeatedAction();

            // A negative quest ID, such as the default -1, means no quest is completed.
            if (questIDtoComplete >= 0) {
                QuestControl.instance.CompleteQuestIfActive(questIDtoComplete);
            }
            
            executed = true;
        }
    }

    void DropSpecialLoot ()
    {
        // Nothing drops unless a positive quantity is configured.
        if (dropSpecialLootQnt > 0) {
            GameManager.instance.GetComponent<LootSystem>().InstantiateDrop(drop.itemType, drop.itemID, drop.rarity, transform.position, dropSpecialLootQnt, 0f, 0f);
        }
    }

    void ExecuteDefeatedAction ()
    {
        // Only WarpAway has an action here; other values do nothing, and an NPC without AIControl
        // does not warp.
        switch (actionWhenDefeated) {
            case NPCDefeatedAction.WarpAway:
                AIControl aic = targetSS.GetComponent<AIControl>();
                if (aic) {
                    aic.WarpDisappear(true);
                }
                break;
        }
    }    
}
