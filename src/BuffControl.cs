/*
 * Drives a buff object placed under the entity it affects. Setup finds that parent Entity, an
 * optional AudioSource and an "Effects" or "Surround" child, and scales that child. Begin plays
 * the activation sound and shows the effect, and End stops the sound, hides the effect and
 * switches off linked equipment. The three events signal each stage, Begin runs Setup itself if
 * targetEntity is unset, and Update destroys the buff once owner is gone.
 */
using UnityEngine;

public class BuffControl : MonoBehaviour
{
	/// <summary>
	/// The events start with an empty delegate, so they can be raised without a null check.
	/// </summary>
	public event System.Action OnSetupBuff = delegate {};
	public event System.Action OnBeginBuff = delegate {};
	public event System.Action OnEndBuff = delegate {};

    public float soundVolume = 1;
    public float soundPitch = 1;
    
    public AudioClip activateSound;
    public AudioClip deactivateSound;

    public bool variablePitch;
    public ActiveEquipment activeEquipment;

    [HideInInspector]
    public SpaceShip owner;
    [HideInInspector]
    public Entity targetEntity;

    AudioSource audioS;
    GameObject effects;
    /// <summary>
    /// Seconds left in the pitch ramp that Begin starts; zero or less means no ramp is running.
    /// </summary>
    float pitchCount;

    public bool beingDestroyed;
    
    // Called by the ItemSurrogate (which starts the buff and calls Setup() and Begin())
    public void Setup()
	{
        // Setup relies on the buff being parented to the entity it affects.
        targetEntity = transform.parent.GetComponent<Entity>();
        
        if (transform.GetComponent<AudioSource>())
		{
            audioS = transform.GetComponent<AudioSource>();
        }

        // Get object with effects, if any
        if (transform.Find("Effects"))
		{
            effects = transform.Find("Effects").gameObject;

            float objScale = transform.lossyScale.x;

            // Get a proper FX size based on ship size (better effect look)
            if (targetEntity is SpaceShip)
			{
                // shipClass counts from 1, so class 1 reads index 0.
                objScale = GameDefinitions.shipClassDef[(targetEntity as SpaceShip).shipClass - 1].FXScale;
            }

            effects.transform.localScale = new Vector3(objScale, objScale, objScale);
        }

        // Special handling to draw "around" the object
        if (transform.Find("Surround"))
		{
            // If both children exist, effects ends up as Surround, and only that child is toggled
            // later.
            effects = transform.Find("Surround").gameObject;

            float objectScale = targetEntity.transform.lossyScale.x;
            Vector3 extraScale = Vector3.one;
            Vector3 objectSize;

            // If the colliders don't come from the actual object, calculate "manually"
            Collider targetCollider = targetEntity.GetComponent<Collider>();
            if (targetCollider != null)
			{
                if (targetEntity is SpaceShip)
				{
                    extraScale = (targetEntity as SpaceShip).stats.modelData.extraSurFXScale;
                }

                // Rotation is zeroed while measuring because bounds is an axis-aligned world box,
                // which grows when the object is turned.
                Vector3 angles = targetEntity.transform.localEulerAngles;
                targetEntity.transform.localEulerAngles = Vector3.zero;

                // Dividing by lossyScale.x gives local units. For example, bounds (10,4,20), scale
                // 2 and extraScale one give (6,3,11).
                objectSize = extraScale + targetCollider.bounds.size / objectScale;
                targetEntity.transform.localEulerAngles = angles;
            }
			// Otherwise, just use the object's scale
			else
			{
                objectSize = Vector3.one;
            }
            
            effects.transform.localScale = objectSize;
        }

        // All set up!
        OnSetupBuff();
    }

    // Called by the ItemSurrogate after Setup()
    public void Begin()
	{
        if (targetEntity == null)
		{ 
            Setup();
        }

        if (audioS && activateSound)
		{
            audioS.clip = activateSound;
            audioS.volume = SoundSys.SFXvolume * soundVolume;

            if (variablePitch)
			{
                // Update raises the pitch from 0 by soundPitch per second for one second, then
                // snaps it to soundPitch.
                audioS.pitch = 0;
                pitchCount = 1;
            }

            audioS.Play();
        }

        // Activate effects (if any)
        if (effects) 
        {
            effects.gameObject.SetActive(true);
        }

        beingDestroyed = false;
        OnBeginBuff();
    }

    void Update()
	{
        // The "owner" is the SpaceShip that started the buff
        // If the effect is removed, end the buff
        if (owner == null)
        {
            Terminate(true);
        }

        if (variablePitch && pitchCount > 0)
		{
            audioS.pitch += Time.deltaTime * soundPitch;
            pitchCount -= Time.deltaTime;

            if (pitchCount <= 0)
			{
                audioS.pitch = soundPitch;
            }
        }
    }

    public void End()
	{
        if (audioS)
		{
            audioS.Stop();

            if (deactivateSound != null)
			{
                audioS.PlayOneShot(deactivateSound);
            }
        }

        if (effects)
        {
            effects.gameObject.SetActive(false);
        }

        // Checking active first means a second End does not repeat AfterDeactivate or
        // RemoveSaveState.
        if (activeEquipment.active)
		{
            activeEquipment.active = false;
            activeEquipment.AfterDeactivate();
            activeEquipment.RemoveSaveState();
        }

        OnEndBuff();
    }

    public void ReducePitch()
	{
        // Halves the configured pitch rather than the current one, so repeated calls don't
        // compound.
        audioS.pitch = soundPitch / 2f;
    }

    public void RestorePitch()
	{
        audioS.pitch = soundPitch;
    }

    public void Terminate(bool cascade)
	{
        // With cascade false, OnEndBuff is not raised here, though OnDestroy still raises it while
        // activeEquipment.active is true.
        if (cascade)
        {
            OnEndBuff();
        }

        Destroy(gameObject);
    }

    void OnDestroy()
	{
        beingDestroyed = true;

        if (activeEquipment.active)
        {
            OnEndBuff();
        }

        // Cleared even when OnEndBuff was skipped, so the equipment reads inactive once this
        // object is gone.
        activeEquipment.active = false;
    }
}
