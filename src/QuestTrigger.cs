/*
 * Opens a quest dialog when the player enters this sphere trigger. The collider starts disabled
 * and is enabled after timeToEnable seconds. With stickToPlayer set, the trigger sits on the
 * player so it fires once enabled.
 */
using UnityEngine;

public class QuestTrigger : MonoBehaviour
{
    public int questRefCode;
    public float timeToEnable;
    [Tooltip("Will the gameObject follow the player to garantee the trigger?")]
    public bool stickToPlayer;
    public bool destroyAfterUse = true;

    private Transform playerTrans;

	void Awake () 
    {
        SphereCollider sc = GetComponent<SphereCollider>();
        // Requires a SphereCollider; disabling it here stops entries until the Invoke in Start
        // turns it back on.
        sc.enabled = false;        
	}

    void Start()
    {
        // Requires a Player-tagged object to exist at Start.
        playerTrans = GameObject.FindGameObjectWithTag("Player").transform;
        Invoke("EnableTrigger", timeToEnable);
    }

    void EnableTrigger()
    {
        SphereCollider sc = GetComponent<SphereCollider>();
        sc.enabled = true;
    }
	
	// Update is called once per frame
	void Update () 
    {
        if (stickToPlayer && playerTrans != null)
        {
            // Because the trigger sits on the player, enabling the collider puts the player inside
            // it, which raises OnTriggerEnter.
            transform.position = playerTrans.position;
        }
	}

    void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Player")
        {
            // Only codes 100 to 399 are checked against active and completed quests. Other codes
            // open their dialog on every entry unless destroyAfterUse removes the trigger.
            if (questRefCode >= 100 && questRefCode < 400)
            {
                if (PChar.Char.GetActiveQuestIndexByRefCode(questRefCode) >= 0 || PChar.Char.CompletedQuest(questRefCode))
                {
                    if (destroyAfterUse)
                    {
                        Destroy(gameObject);
                    }
                    return;
                }
            }

            Quest quest = QuestDB.GetQuestRef(questRefCode);
            quest.level = GameData.data.GetCurrentSector().level;

            QuestControl.instance.OpenQuestDialog(quest, 0, false);

            if (destroyAfterUse)
            {
                Destroy(gameObject);
            }
        }
    }
}
