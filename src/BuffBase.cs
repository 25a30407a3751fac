using UnityEngine;

/// <summary>
/// Buffs control objects which derive from this class.
/// </summary>
public class BuffBase : MonoBehaviour
{
    [HideInInspector]
    [Tooltip("Is true when this buff is active. This is NOT the same as ActiveEquipment.active")]
    public bool active = true;

    protected Entity targetEntity;
    protected SpaceShip targetSS;               //We need access to these in Update
    protected BuffControl buffControl;
    protected Transform ownerTrans;
	protected bool needToResetTempValues;
	protected bool isTargetPlayer;

	//------------------
	protected void Awake()
    {
        buffControl = GetComponent<BuffControl>();

        // Without a BuffControl no events are subscribed, so Setup, Begin and End never run.
        if (buffControl == null)
        {
            Debug.LogError("BuffBase ERROR: No BuffControl component attached to this GameObject.");
            return;
        }

        // Subclasses hook in by overriding these methods, not by subscribing themselves.
        buffControl.OnSetupBuff += Setup;
        buffControl.OnBeginBuff += Begin;
        buffControl.OnEndBuff += End;
    }

	//------------------
	// Called after buff is equipped and on game load.
	protected virtual void Setup()
    {
        targetEntity = buffControl.targetEntity;
        ownerTrans = buffControl.owner.transform;

        // targetSS is null when the target entity has no SpaceShip, and isTargetPlayer is then
        // false.
        targetSS = targetEntity.GetComponent<SpaceShip>();
        if (targetSS != null)
        {
            isTargetPlayer = targetSS.CompareTag("Player");
        } else
        {
            isTargetPlayer = false;
        }
    }

	//------------------
	// Called when buff is enabled
	protected virtual void Begin()
    {
        enabled = true;
    }

	//------------------
	// Called when buff is disabled. Also called when object is destroyed so you cannot destroyed this script on the same object.
	protected virtual void End()
    {
        // Disabling stops Update in subclasses. This also runs on destroy.
        enabled = false;
    }
}
