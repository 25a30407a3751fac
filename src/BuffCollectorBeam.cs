using UnityEngine;
using System.Collections.Generic;
using System.Linq;

//Holds every collectible that is being pulled including the linerender
public class CollectorBeamObj
{
	public Collectible collectible;
	public Rigidbody rb;
	public LineRenderer lineRender;

	//--------------------
	public CollectorBeamObj(Collectible newCollectible, Rigidbody newRb, Transform parent)
	{
		collectible = newCollectible;
		rb = newRb;
		// Each slot owns one line renderer, parented to the given transform and reused when the
		// slot is refilled.
		lineRender = Object.Instantiate(ObjManager.GetObj("Effects/LineRenderObj"), parent).GetComponent<LineRenderer>();
		lineRender.startWidth = 2;
		lineRender.endWidth = 2;
		lineRender.enabled = false;
	}

	//--------------------
	//Connect the line render to the loot
	public void SetLineFrom(Transform origin)
	{
		lineRender.SetPosition(0, origin.position);
		lineRender.SetPosition(1, collectible.transform.position);
		lineRender.enabled = true;
	}

	//--------------------
	//Stops towing the object
	public void Stop()
	{
		if (collectible != null)
		{
			collectible.beingTowed = false;
			collectible.ShowLabel();
			// Clearing collectible marks the slot free for reuse by AddTowedCollectible.
			collectible = null;
		}

		if (lineRender != null)
		{
			lineRender.enabled = false;
		}
	}

	//--------------------
	//Gives the object velocity towards the owner
	public void PullObject(Transform ownerTrans, float towingForce)
	{
		Transform t = collectible.transform;
		Vector3 dir = (ownerTrans.position - t.position).normalized;

		// Velocity is overwritten each physics step, so the pull is a constant speed, not an
		// accelerating force.
		rb.velocity = dir * towingForce;
		SetLineFrom(ownerTrans);
		collectible.HideLabel();
	}
}

//BuffCollectorBeam pulls in Collectibles, similar to a tractor beam.
public class BuffCollectorBeam : BuffBase
{
    public float maxDistance;
	public int maxObjects;
	public float towingSpeed = 50;

	private List<CollectorBeamObj> objects;
    private float count;    //Counts down to find new objects to pull in

	private CargoSystem ownerCS;
	private float freeCargo;
	private float freeCargoCrew;

	//--------------------
	protected override void Setup()
    {
        base.Setup();

		objects = new List<CollectorBeamObj>(); 
		ownerCS = ownerTrans.GetComponent<CargoSystem>();
	}

	//--------------------
	// Returns true if the collectible is added to the tow list
	private bool AddTowedCollectible(Collectible col)
	{
        //Get rigidbody for force
        Rigidbody colRb = col.GetComponent<Rigidbody>();
        if (colRb == null)
        {
            Debug.Log("ERROR: No Rigidbody on collectible");
            return false;
        }

        // Flagged before a slot is picked, so this and other beams skip it in later scans.
        col.beingTowed = true;
		//Check if a slot is available
		for (int i = 0; i < objects.Count; i++)
		{
			if (objects[i].collectible == null)
			{
				objects[i].collectible = col;
                objects[i].rb = colRb;
				objects[i].PullObject(ownerTrans, towingSpeed);
				return true;
			}
		}

		//If not, create a new slot
		CollectorBeamObj obj = new CollectorBeamObj(col, colRb, transform);
		objects.Add(obj);
		return true;
    }

	//--------------------
	private void Update()
    {
        //Count down to find new objects to pull
        count -= Time.deltaTime;
        if (count <= 0)
        {
			//Refresh how much free space we have
			freeCargo = ownerCS.FreeSpace(false);
			freeCargoCrew = ownerCS.FreeSpace(true);

			Collectible col;
			// A filter is only applied when the ship's lootfilter flag is set.
			Lootfilter fil = targetSS.lootfilter ? targetSS.shipData.GetLootfilter() : null;

			//Count how many free object slots we have
			int numFree = maxObjects;
			// Items already in tow are charged against free space, so new picks only use space not
			// yet spoken for.
			for (int o = 0; o < objects.Count; o++)
			{
				col = objects[o].collectible;
				if (col != null)
				{
					numFree--;
					
					//Count unfree space as well
					if (col.itemType == CargoItemType.Crew)
					{
						freeCargoCrew -= col.spaceRequired;
					} else
					{
						freeCargo -= col.spaceRequired;
					}
				}
			}

			if (numFree > 0)
			{
				int Layer = 2048;   //Collectible layer
				Collider[] cols = Physics.OverlapSphere(ownerTrans.position, maxDistance, Layer, QueryTriggerInteraction.Collide);
				if (cols.Length > 0)
				{
					//Order by distance
					cols = cols.OrderBy(c => (ownerTrans.position - c.transform.position).sqrMagnitude).ToArray();

					float cargoLeft = freeCargo;
					float crewLeft = freeCargoCrew;
					// Stops when slots run out or both cargo and crew space are used up.
					for (int i = 0; i < cols.Length && numFree > 0 && (cargoLeft > 0 || crewLeft > 0); i++)
					{
						col = cols[i].GetComponent<Collectible>();

						// Only collectibles for which FilterLoot returns 0 are taken.
						if ((fil == null || fil.FilterLoot(col) == 0) && !col.beingTowed)
						{
							//Check if we have enough cargo space
							if (col.itemType == CargoItemType.Crew && crewLeft >= col.spaceRequired)
							{
								AddTowedCollectible(col);
								crewLeft -= col.spaceRequired;
								numFree--;
							}

							if (col.itemType != CargoItemType.Crew && cargoLeft >= col.spaceRequired)
							{
								AddTowedCollectible(col);
								cargoLeft -= col.spaceRequired;
								numFree--;
							}
						}
					}
				}
			}

			// Scans every 0.33 s. count starts at 0, so the first Update scans immediately.
			count = 0.33f;
        }
    }

	//--------------------
	void FixedUpdate()
	{
		if (objects.Count > 0)
        {
			Collectible col;
			for (int i = 0; i < objects.Count; i++)
			{
				col = objects[i].collectible;
				if (col != null)
				{
					// A negative pool means towed items exceed the space left. For example, 10
					// free with items of 6 and 8 in tow gives -4, and every item of that kind is
					// released.
					if ((col.itemType == CargoItemType.Crew && freeCargoCrew < 0) ||
						(col.itemType != CargoItemType.Crew && freeCargo < 0))
					{
						objects[i].Stop();
					} else
					{
						objects[i].PullObject(ownerTrans, towingSpeed);
					}
				}
				else
				{
					// Empty slots just keep their line hidden.
					objects[i].Stop();
				}
			}
        }
    }

	//--------------------
	protected override void End()
    {
		// Releases everything in tow so no collectible stays flagged beingTowed after the buff
		// ends.
		for (int i = 0; i < objects.Count; i++)
		{
			if (objects[i].collectible != null)
			{
				objects[i].Stop();
			}
		}

		base.End();
	}
}
