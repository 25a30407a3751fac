/*
 * Keeps one ship's cargo and credits: weapons, equipment, goods, ships and crew, each entry either
 * aboard or stored elsewhere by its stockStationID. StoreItem is the main way in: it checks free
 * space through FreeSpace and GetUsedCargoSpace, sends any overflow to the current station or out
 * the airlock, then stacks onto a matching entry or appends a new one. ConsumeItem and
 * RemoveItemFromShipCargo drain quantities in one pass and purge empty entries in a second. Loot
 * arrives through collisions and triggers into CollectItem, which applies the loot filter, splits
 * credit pickups with mercenaries and calls StoreItem. Ammo buffers snapshot ammo counts so
 * spending can be written back later by UpdateAmmoBuffers, and per-item extra space allowances are
 * reset and drawn down each time used space is computed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CargoSystem : MonoBehaviour
{
	/// <summary>
	/// Capacity in the same units as item space and weight; FreeSpace subtracts GetUsedCargoSpace
	/// from it.
	/// </summary>
	public int cargoSpace = 10;
	public float credits = 0.0f;
	/// <summary>
	/// Seat count for crew entries (type 5); each crew unit aboard uses one seat.
	/// </summary>
	public int passengerSpace;
	public bool delayedActions;	//if true, actions are delayed to the next update cycle

	/// <summary>
	/// stockStationID is -1 for entries aboard, a station ID (0 or more) for stored entries, and -2
	/// or below for entries the code treats as in transit.
	/// </summary>
	public List<CargoItem> cargo;
	/// <summary>
	/// One buffer per ammo item ID, created on demand by GetAmmoBuffer and resynced by
	/// UpdateAmmoBuffers.
	/// </summary>
	public List<AmmoBuffer> ammoBuffers;
	/// <summary>
	/// Extra space per goods ID; spaceAvailable is refilled from extraCargoSpace at the start of
	/// each GetUsedCargoSpace pass.
	/// </summary>
	public List<ExtraItemCargoSpace> extraItemSpace;

	Transform tf;	//transform reference, for performance
	SpaceShip ss;	//SpaceShip reference, for performance
	PlayerUIControl playerUI = null;	//this doesn't get initialized if this component belongs to a NPC
	LootSystem lootSystem;
	PlayerControl pc = null;	//NEW: caching pc reference so it doesn't get called per-frame
	PlayerFleetMember playerFleetMember = null;	//NEW: cached PlayerFleetMembers (aka idle allies) reference - needed so they can pick up loot
	Inventory inventory;
	/// <summary>
	/// Countdown in seconds; mutating methods set it to 0.1, and when Update takes it to zero or
	/// below for the player, the galaxy map refreshes the current sector once.
	/// </summary>
	float refreshSectorItemCount = 0;

	/// <summary>
	/// Caches components. pc must be resolved first, because it decides whether the inventory panel
	/// is looked up (player) or the AI mercenary is checked for a fleet member; either case then
	/// gets the player UI.
	/// </summary>
	void Start ()
	{
		tf = transform;

		if ( cargo == null )
		{
			ResetCargoList();
		}

		pc = tf.GetComponent<PlayerControl>();
		ss = tf.GetComponent<SpaceShip>();

		lootSystem = GameManager.instance.GetComponent<LootSystem>();

		if ( pc )
		{
			inventory = GameObject.FindGameObjectWithTag("MainCanvas").transform.Find("Inventory").GetComponent<Inventory>();
		}
		else
		{
			AIMercenary aiMerc = tf.GetComponent<AIMercenary>();
			if ( aiMerc != null && aiMerc.aiMercChar is PlayerFleetMember )
			{
				playerFleetMember = (aiMerc.aiMercChar as PlayerFleetMember);
			}
		}

		if ( pc != null || playerFleetMember != null )
		{
			playerUI = GameObject.FindGameObjectWithTag("PlayerUI").GetComponent<PlayerUIControl>();
		}

		// Only warns; nothing here limits the list size.
		if ( cargo.Count > 1000 )
		{
			SideInfo.AddMsg("<color=yellow>You have too many items stored in total (" + cargo.Count + "). Consider selling or removing some.</color>");
		}
	}

	/// <summary>
	/// Passing -1 for type and ID leaves out any extra per-item allowance.
	/// </summary>
	public float FreeSpace( bool passengers = false ) //use passengers = true for passenger area
	{
		return FreeSpace( passengers, -1, -1 );
	}

	/// <summary>
	/// Example: cargoSpace 10 with 12 used clamps to 0, then a 3-unit allowance for the goods ID
	/// gives 3, so an overfull hold does not eat into the allowance.
	/// </summary>
	public float FreeSpace( bool passengers, int forItemType, int forItemID ) //use passengers = true for passenger area
	//forItemType and forItemID allow for extra cargo space
	{
		float spaceAvailable = 0;

		if ( passengers )
		{
			spaceAvailable = (passengerSpace - GetUsedPassengerSeat());
		}
		else
		{
			spaceAvailable = (cargoSpace - GetUsedCargoSpace());
		}

		if ( spaceAvailable < 0 )
		{
			spaceAvailable = 0;
		}

		if ( forItemType == 3 && forItemID >= 0 )
		{
			// GetUsedCargoSpace has just refilled and drawn down the allowances, so this reads
			// what is left after the current contents are counted; calling it alone would give a
			// stale value.
			spaceAvailable += GetAvailableExtraCargoSpace( forItemID );
		}

		return spaceAvailable;
	}

	void Update()
	{
		// Both blocks run only for the player.
		if ( pc && refreshSectorItemCount > 0 )
		{
			refreshSectorItemCount -= Time.deltaTime;
			if ( refreshSectorItemCount <= 0 )
			{
				GameObject.FindGameObjectWithTag("GalaxyMap").GetComponent<GalaxyMap>().RefreshCurrentSectorItemControl();
			}
		}

		//delayed actions
		if ( pc && delayedActions )
		{
			// StoreItem sets delayedActions when it appends a new entry, so the Hoarder check runs
			// at most once per frame after storage.
			CheckHoarder();
			delayedActions = false;
		}
	}

	void CheckHoarder()
	{
		// Skipped for ship classes above 2 or when the perk is already owned.
		if ( ss.shipClass > 2 || PChar.HasPerk( 317 ) ) return;	//317 == Hoarder perk

		int count = 0;
		// Counts separate entries aboard, not units: 40 stacks of one unit qualify, one stack of
		// 500 does not.
		for ( int i=0; i<cargo.Count; i++ )
		{
			if (cargo[i].stockStationID == -1 )
			{
				count++;
			}
		}

		if ( count >= 40 )
		{
			// perk achieved: Hoarder
			PerkDB.AcquirePerk(317);
		}
	}

	void ResetCargoList()
	{

	}

	/// <summary>
	/// Returns the existing buffer for the ID, or creates one seeded with the quantity aboard; qnt
	/// and initialQnt start equal, so nothing counts as spent yet.
	/// </summary>
	public AmmoBuffer GetAmmoBuffer( int itemID )
	{
		if (ammoBuffers == null)
		{
			ammoBuffers = new List<AmmoBuffer>();
		}

		for (int i=0; i<ammoBuffers.Count; i++)
		{
			if ( ammoBuffers[i].itemID == itemID )
			{
				return ammoBuffers[i];
			}
		}

		AmmoBuffer buff = new AmmoBuffer();
		buff.itemID = itemID;
		buff.qnt = CheckCargoItemQuantity( 3, itemID, -1, false );
		buff.initialQnt = buff.qnt;
		ammoBuffers.Add(buff);
		return ammoBuffers[ammoBuffers.Count-1];
	}

	/// <summary>
	/// Spent ammo is initialQnt minus qnt, which is consumed from cargo before both values are
	/// reread. Example: initial 50, current 38 consumes 12, then both are reset to the new stored
	/// count.
	/// </summary>
	public void UpdateAmmoBuffers()
	{
		foreach (AmmoBuffer buff in ammoBuffers)
		{
			int qntConsumed = buff.initialQnt - buff.qnt;

			if ( qntConsumed > 0 )
			{
				ConsumeItem( 3, buff.itemID, qntConsumed, -1 );
			}

			buff.qnt = CheckCargoItemQuantity( 3, buff.itemID, -1, false );
			buff.initialQnt = buff.qnt;
		}
	}

	/// <summary>
	/// Uses at most 5 units of item 42 at rarity 1 aboard. Ammo made is the integer part of that
	/// amount divided by the ammo weight: 5 units and weight 0.5 give 10.
	/// </summary>
	public bool ReplicateAmmo( int ammoID )
	{
		//ammo replicators are enabled only on miner ships
		if ( ss.stats.modelData.manufacturer != TFaction.Miners ) return false;

		int iron = ExistItemInShipCargo( 3, 42, 1 );
		if ( iron >= 1 )
		{
			int ironQnt = iron;
			if ( ironQnt > 5 ) ironQnt = 5;

			Item ammo = ItemDB.GetItem( ammoID );
			int ammoQnt = (int)(ironQnt / ammo.weight);

			// ConsumeItem with station -1 takes from entries aboard and does not check rarity.
			ConsumeItem( 3, 42, ironQnt, -1 );

			StoreItem( 3, ammoID, 1, ammoQnt, 0, -1, -1);
			SideInfo.AddMsg( Lang.Get(6,19,"(" + ammoQnt + ") " + ItemDB.GetItemNameModified(ammoID,2)) );	//"Manufactured "
			SoundSys.PlaySound(11, true);

			// Resyncs buffers so weapons see the new ammo.
			UpdateAmmoBuffers();

			return true;
		}

		return false;
	}

	/// <summary>
	/// A price equal to the credits is allowed and leaves 0.
	/// </summary>
	public bool PayCreditCost( float price )
	{
		if ( price > credits )
		{
			return false;
		}

		credits -= price;
		return true;		
	}

	/// <summary>
	/// Returns the cargo index of the goods entry whose canUpgradeToTier is the smallest value at
	/// or above desiredTier, or -1 if none qualify. Ties keep the first entry found because the
	/// comparison is strict.
	/// </summary>
	public int GetUpgradeItemForTier( int desiredTier, int stationID, bool inStation )
	{
		int newSelectedItemSlot = -1;
		int oldTier = 99;
		int tier = 0;
		for ( int i=0; i<cargo.Count; i++ )
		{
			CargoItem ci = cargo[i];

			if ( ci.itemType != 3 ) continue;	//only for items
			// In a station, entries at that station, aboard (-1) and in transit (-2 or below) are
			// accepted; entries at other stations are skipped.
			if ( inStation && ci.stockStationID != stationID && ci.stockStationID > -2 && ci.stockStationID != -1 ) continue;
			if ( !inStation && ci.stockStationID != -1 ) continue;

			Item it = ItemDB.GetItem(ci.itemID);

			tier = (int)it.canUpgradeToTier;

			if ( tier >= desiredTier && tier < oldTier )
			{
				newSelectedItemSlot = i;
				oldTier = tier;
			}

		}

		return newSelectedItemSlot;
	}

	/// <summary>
	/// Always counts entries aboard; stationID is read only when inStation is true, adding entries
	/// at that station and those in transit.
	/// </summary>
	public int CheckCargoItemQuantity( int itemType, int itemID, int stationID, bool inStation = false )
	{
		int stockQnt = 0;
		foreach (CargoItem item in cargo)
		{
			if	( item.itemType == itemType && item.itemID == itemID )
			{
				if ( inStation && item.stockStationID == stationID )
				{
					stockQnt += item.qnt;
				}

				//include in-transit items
				if ( inStation && item.stockStationID <= -2 )
				{
					stockQnt += item.qnt;
				}

				if ( item.stockStationID == -1 )
				{
					stockQnt += item.qnt;
				}
			}
		}
		return stockQnt;
	}

	/// <summary>
	/// Returns the index of the last matching entry, because the loop keeps going after a match; -1
	/// if none match.
	/// </summary>
	public int ExistCargoItem( int type, int id, int rar, int stockStationID, CI_Data extraData )		//find a cargo item slot
	{
		int itemFound = -1;
		for (int i=0;i<cargo.Count;i++)
		{
			CargoItem item = cargo[i];
			if (	item.itemType == type &&
					item.itemID == id &&
					item.rarity == rar &&
					item.stockStationID == stockStationID &&
					CI_Data.Matches(item.extraData, extraData)	)
			{
				itemFound = i;
			}
		}
		return itemFound;
	}

	/// <summary>
	/// Sums units aboard for an exact type, ID and rarity match, across all stacks.
	/// </summary>
	public int ExistItemInShipCargo( int type, int id, int rar)
	{
		int qnt = 0;
		for (int i=0;i<cargo.Count;i++)
		{
			CargoItem item = cargo[i];
			if (	item.itemType == type &&
				   item.itemID == id &&
				   item.rarity == rar &&
				   item.stockStationID == -1 )
			{
				qnt += item.qnt;
			}
		}
		return qnt;
	}

	public bool HasAnyOreInShipCargo()
	{
		for (int i=0; i<cargo.Count; i++)
		{
			if ( cargo[i].itemType == 3 && cargo[i].stockStationID == -1 )
			{
				if ( cargo[i].itemID == 27 || cargo[i].itemID == 40 || cargo[i].itemID == 41 ) return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A negative ammo itemID counts as available; otherwise rarity-1 stock aboard must cover
	/// ammo.qnt.
	/// </summary>
	public bool IsThereAmmo(TAmmo ammo)
	{
		if ( ammo.itemID < 0 )		//is the ammo filled in the savefile?
		{
			return true;
		}

		if ( ExistItemInShipCargo(3,ammo.itemID,1) >= ammo.qnt )		//is there an ammo item d=3 r=1 (means only 1 type of ammo)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Element 0 counts entries (not units) aboard, at the station and in transit; elements 1 and 2
	/// are flags set to 1 if any entry is at the station or in transit. With no station, the -3 ID
	/// is never compared, so only entries aboard are counted.
	/// </summary>
	public int[] GetCargoSlotsNeeded( Station station )
	{
		int[] cargoNeeded = new int[3];
		cargoNeeded[0] = 0;
		cargoNeeded[1] = 0;
		cargoNeeded[2] = 0;

		int stationID = -3;
		bool needStation = false;
		if ( station != null )
		{
			stationID = station.id;
			needStation = true;
		}
		
		foreach (CargoItem ci in cargo)
		{
			if ( ci.stockStationID == -1 )
			{
				cargoNeeded[0]++;
			}

			if ( needStation && ci.stockStationID == stationID )
			{
				cargoNeeded[0]++;
				cargoNeeded[1] = 1;
			}

			//in-transit
			if ( needStation && ci.stockStationID <= -2 )
			{
				cargoNeeded[0]++;
				cargoNeeded[2] = 1;
			}
			
		}

		return cargoNeeded;
	}

	/// <summary>
	/// Refills the extra allowances first, then draws them down while counting goods, so
	/// FreeSpace's later allowance read depends on this pass having run.
	/// </summary>
	public float GetUsedCargoSpace()
	{
		ResetExtraCargoSpaceInfo();

		float spaceUsed = 0;
		float cost;
		// For the player, skill 22 at level 1 halves the weight of Metal goods.
		bool charHas_SK22 = (pc != null ) && ( PChar.Char.SK[22] == 1);
		
		foreach (CargoItem item in cargo)
		{
			if ( item.stockStationID == -1 )
			{
				if ( item.itemType == 1 )	//weapons
				{
					spaceUsed += GameData.data.weaponList[item.itemID].space * item.qnt;
				}
				
				if ( item.itemType == 2 )	//equipment
				{
					spaceUsed += EquipmentDB.GetEquipment(item.itemID).space * item.qnt;
				}
				
				if ( item.itemType == 3 )	//items
				{
					Item it = ItemDB.GetItem(item.itemID);

					if ( charHas_SK22 && it.type == ItemType.Metal )
					{
						cost = (it.weight / 2f) * item.qnt;
					}
					else
					{
						cost = it.weight * item.qnt;
					}

					// The allowance takes the cost first. Example: weight 2 and qnt 5 cost 10; an
					// allowance of 4 leaves 6 counted and the allowance empty.
					cost = VerifyExtraCargoSpace( item.itemID, cost );

					spaceUsed += cost;
				}
				
				if ( item.itemType == 4 )	//space ships
				{
					spaceUsed += ShipDB.GetModel(item.itemID).spaceOcupied * item.qnt;
				}
				
			}
		}
		return spaceUsed;
	}

	/// <summary>
	/// Crew are not counted in GetUsedCargoSpace; they use these seats instead.
	/// </summary>
	public float GetUsedPassengerSeat()
	{
		float spaceUsed = 0;
		foreach (CargoItem item in cargo)
		{
			if ( item.stockStationID == -1 )
			{
				if ( item.itemType == 5 )	//crew members
				{
					spaceUsed += item.qnt;
				}
			}
		}
		return spaceUsed;
	}

	/// <summary>
	/// Spawns the drop at the ship's position through the loot system, with the given push force.
	/// </summary>
	public void AirlockItem(int itemType, int itemID, int rarity, int qnt, float pricePaid, float force, int shipLoadoutID, CI_Data extraData)
	{
		lootSystem.InstantiateDrop( itemType, itemID, rarity, transform.position, qnt, pricePaid, force, shipLoadoutID, extraData );
	}

	/// <summary>
	/// Same as the full overload with no extra data.
	/// </summary>
	public int StoreItem (int itemType, int itemID, int rarity, int qnt, float pricePaid = 0, int stationID = -1, int shipLoadoutID = -1 )
	{
		return StoreItem(itemType, itemID, rarity, qnt, pricePaid, stationID, shipLoadoutID, null );
	}

	/// <summary>
	/// Returns -1 for a quantity of 0 or less. Otherwise it returns the requested quantity, except
	/// that when the player overflows it returns the part kept aboard. Example: qnt 8 with room for
	/// 5 sends 3 elsewhere and returns 5. For other ships the 3 are not stored anywhere, and 8 is
	/// returned.
	/// </summary>
	public int StoreItem (int itemType, int itemID, int rarity, int qnt, float pricePaid, int stationID, int shipLoadoutID, CI_Data extraData )
	{		//if dest cargo no space, returns the number of items that couldn't be stored
		refreshSectorItemCount = 0.1f;

		int originalRQnt = qnt;

		// Goods always take their rarity from the item database, whatever rarity is passed in.
		if ( itemType == 3 ) rarity = ItemDB.GetItem(itemID).rarity;
		if ( itemType == 4 && shipLoadoutID == -1 && ( extraData != null ) && ( extraData is CI_Data_ShipLoadout ) )
		{
			shipLoadoutID = (extraData as CI_Data_ShipLoadout).shipLoadoutID;
		}


		// unlock crew member
		if ( itemType == 5 && itemID >= 0 && itemID < 1000 && (GameData.data.difficulty >= 0) )
		{
			CrewMember crew = CrewDB.GetCrewMember(itemID);
			if ( crew.unlockable )
			{
				GenData.UnlockCrewMember( itemID );
			}
		}

		if (qnt <= 0)
		{
			Debug.Log("ERROR: Trying to store 0 QUANTITY item");
			return -1;
		}

		if ( itemType == 3 ) //if item, check if it teaches a blueprint
		{
			//teaches blueprint
			Item it = ItemDB.GetItem(itemID);
			if ( it.teachItemBlueprints != null && it.teachItemBlueprints.Length > 0 )
			{
				for (int i=0; i<it.teachItemBlueprints.Length;i++)
				{
					if ( PChar.Char.GetBlueprintLevel( 3, it.teachItemBlueprints[i])  < 1 )
					{
						PChar.Char.AddBlueprint( 3, it.teachItemBlueprints[i], 1 );
					}
				}
			}
		}


		// Only a destination aboard is checked for space; station storage has no limit here.
		if ( stationID == -1 )		//if destination is a ship, verify cargo space
		{

			GenericCargoItem genericItem = new GenericCargoItem( itemType, itemID, rarity, null, null, null, extraData );


			// Items with no space use a cap of 100. Otherwise, for example, 7 free space and 2 per
			// unit allow 3.
			int availableQnt = 100;
			if ( genericItem.space > 0 )
			{
				availableQnt = (int)( FreeSpace( ( itemType==5 ), itemType, itemID ) / genericItem.space );
			}

			if ( qnt  > availableQnt )
			{
				int rQnt = qnt - availableQnt;

				if ( pc != null )
				{
					if ( inventory.inStation )
					{
						int rStationID = inventory.currStation.id;
						// Overflowing weapons and equipment get -3 and -4, values the quantity
						// checks treat as in transit; other types go to the current station.
						if ( itemType == 1 ) rStationID = -3;
						if ( itemType == 2 ) rStationID = -4;

						// The recursive call has a station ID other than -1, so it skips the space
						// check.
						StoreItem( itemType, itemID, rarity, rQnt, pricePaid, rStationID, shipLoadoutID, extraData );
					}
					else
					{
						AirlockItem( itemType, itemID, rarity, rQnt, pricePaid, 40, shipLoadoutID, extraData );
					}

					originalRQnt = qnt - rQnt;
				}
				qnt = availableQnt;

			}
			else if ( itemType == 4 )
			{
				PChar.ShowTutorial(24);
			}

		}


		// New-item badges update only for the player-tagged object with an inventory.
		if ( inventory != null && gameObject.CompareTag("Player") )
		{
			if ( itemType <= 4 ) { inventory.newItemCount++; }
			if ( itemType == 5 ) { inventory.newCrewCount++; }
			if ( itemType == 6 ) { inventory.newFleetCount++; }
			inventory.UpdateNewItemsCount();
		}

		// Nothing fit aboard, so no entry is created.
		if (qnt == 0) return originalRQnt;	//if no space there's 0 qnt to store, nothing else to do.

		// Ships are never stacked; each gets its own entry.
		if ( itemType != 4 )	//dont stack space ships
		{

			//if the item already exists, then adjust qnt
			foreach (CargoItem item in cargo)
			{
				if	(	item.itemType == itemType &&
					item.itemID == itemID &&
					item.rarity == rarity &&
					item.stockStationID == stationID &&
					item.shipLoadoutID == shipLoadoutID &&
					CI_Data.Matches(item.extraData, extraData)
					)
				{
					// Goods bought at a different price get a weighted average. Example: 4 units
					// at 10 plus 6 at 20 gives 160 / 10 = 16. A stored price of 0 is first
					// replaced by the base price.
					if ( itemType == 3 && item.pricePaid != pricePaid )
					{
						if (item.pricePaid == 0)
						{
							item.pricePaid = item.asItem.basePrice;
						}
						float totalPaid = (item.pricePaid * item.qnt) + (pricePaid * qnt);
						item.pricePaid = totalPaid / (item.qnt + qnt);
					} else {
						// For equal prices or non-goods, the new price overwrites the old one.
						item.pricePaid = pricePaid;
					}

					item.qnt += qnt;

					// Keeps the ammo buffers in step with the new stock.
					UpdateAmmoBuffers();

					if ( pc != null )
					{
						QuestControl.instance.VerifyItemQuests( item, pc.transform );
					}

					return originalRQnt;
				}
			}

		}

		//otherwise create an item on the cargo list
		CargoItem cargoItem = new CargoItem();

		cargoItem.itemType = itemType;
		cargoItem.itemID = itemID;
		cargoItem.rarity = rarity;
		cargoItem.qnt = qnt;
		cargoItem.pricePaid = pricePaid;
		cargoItem.stockStationID = stationID;
		cargoItem.shipLoadoutID = shipLoadoutID;
		cargoItem.extraData = extraData;

		if ( stationID >= 0 ) //if storing in a specific station, store station ID too
		{
			cargoItem.stockStationID = stationID;
		}

		cargo.Add(cargoItem);

		UpdateAmmoBuffers();

		if ( pc != null )
		{
			QuestControl.instance.VerifyItemQuests( cargoItem, pc.transform );
		}

		// Triggers CheckHoarder on the next Update for the player.
		if ( originalRQnt > 0 )
		{
			delayedActions = true;
		}

		return originalRQnt;
	}

	public void SortEverything()
	{
		SortItems( cargo );
	}

	/// <summary>
	/// Compares every pair i &lt; j and swaps when j should come first, so each later test in a
	/// pair reads the swapped entries. Order is by ascending type. Weapons go by ascending ID, then
	/// higher rarity. Equipment goes by equipment type, first effect type, higher minShipClass,
	/// higher itemLevel, then higher rarity. Goods go by higher item type, higher base price, then
	/// lower price paid.
	/// </summary>
	public static void SortItems( List<CargoItem> cargo )
	{
		CargoItem tempItem = new CargoItem();

		for (int i=0; i<cargo.Count -1; i++)
		{
			for (int j=i+1; j<cargo.Count; j++)
			{

				//group on item type, then sort by each prop

				if ( cargo[i].itemType > cargo[j].itemType )
				{
					tempItem = cargo[i];
					cargo[i] = cargo[j];
					cargo[j] = tempItem;
				}

				if ( cargo[i].itemType == cargo[j].itemType )
				{
					if ( cargo[i].itemType == 1 )
					{
						if ( cargo[i].itemID > cargo[j].itemID )
						{
							tempItem = cargo[i];
							cargo[i] = cargo[j];
							cargo[j] = tempItem;
						}

						if ( cargo[i].itemID == cargo[j].itemID )
						{
							if ( cargo[i].rarity < cargo[j].rarity )
							{
								tempItem = cargo[i];
								cargo[i] = cargo[j];
								cargo[j] = tempItem;
							}
						}
					}

					if ( cargo[i].itemType == 2 )
					{
						Equipment eq1 = EquipmentDB.GetEquipment( cargo[i].itemID );
						Equipment eq2 = EquipmentDB.GetEquipment( cargo[j].itemID );

						if ( eq1.type > eq2.type )
						{
							tempItem = cargo[i];
							cargo[i] = cargo[j];
							cargo[j] = tempItem;
						}

						if ( eq1.type == eq2.type )
						{
							// Reads effects[0], so each equipment needs at least one effect.
							if ( eq1.effects[0].type > eq2.effects[0].type )
							{
								tempItem = cargo[i];
								cargo[i] = cargo[j];
								cargo[j] = tempItem;
							}

							if ( eq1.effects[0].type == eq2.effects[0].type )
							{
								if ( eq1.minShipClass < eq2.minShipClass )
								{
									tempItem = cargo[i];
									cargo[i] = cargo[j];
									cargo[j] = tempItem;
								}

								if ( eq1.minShipClass == eq2.minShipClass )
								{
									if ( eq1.itemLevel < eq2.itemLevel )
									{
										tempItem = cargo[i];
										cargo[i] = cargo[j];
										cargo[j] = tempItem;
									}
									if ( eq1.itemLevel == eq2.itemLevel )
									{
										if ( cargo[i].rarity < cargo[j].rarity )
										{
											tempItem = cargo[i];
											cargo[i] = cargo[j];
											cargo[j] = tempItem;
										}
									}
								}
							}
						}
					}

					if ( cargo[i].itemType == 3 )
					{
						
						Item it = ItemDB.GetItem(cargo[i].itemID);
						Item it2 = ItemDB.GetItem(cargo[j].itemID);

						if ( it.type < it2.type )
						{
							tempItem = cargo[i];
							cargo[i] = cargo[j];
							cargo[j] = tempItem;
						}

						if ( it.type == it2.type )
						{
							if ( it.basePrice < it2.basePrice )
							{
								tempItem = cargo[i];
								cargo[i] = cargo[j];
								cargo[j] = tempItem;
							}

							if ( it.basePrice == it2.basePrice )
							{
								if ( cargo[i].pricePaid > cargo[j].pricePaid )
								{
									tempItem = cargo[i];
									cargo[i] = cargo[j];
									cargo[j] = tempItem;
								}								
							}
						}

					}
				}
				
			}

			//fix quantity on crew
			if ( cargo[i].itemType == 5 && cargo[i].qnt > 1 ) 
			{
				cargo[i].qnt = 1;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 if the entry holds too few (nothing changes), 0 if it was reduced, and 1 if it
	/// was removed, which shifts later indices down.
	/// </summary>
	public int RemoveItem( int index, int qntToRemove )		//action for inventory.cs: stores qnt to remove and spawn the item in space.
	{
		int result = 0;
		if (cargo[index].qnt < qntToRemove)
		{
			result = -1;
		}
		else if ( cargo[index].qnt > qntToRemove )
		{
			cargo[index].qnt -= qntToRemove;
			result = 0;
		}
		else
		{
			cargo.RemoveAt(index);
			result = 1;
		}
		refreshSectorItemCount = 0.1f;
		return result;
	}

	/// <summary>
	/// The first pass drains matching stacks aboard in list order. If they held too little it
	/// returns -1 before the cleanup pass; otherwise every empty entry is removed and it returns 1
	/// if any were removed, else 0.
	/// </summary>
	public int RemoveItemFromShipCargo( int type, int id, int rar, int qnt )
	{
		refreshSectorItemCount = 0.1f;
		int i = 0;
		int reqQnt = qnt;
		while ( i<cargo.Count && reqQnt > 0 )
		{
			CargoItem ci = cargo[i];
			if ( ci.itemType == type && ci.itemID == id && ci.rarity == rar && ci.stockStationID == -1 )
			{
				if ( ci.qnt >= reqQnt )
				{
					ci.qnt -= reqQnt;
					reqQnt = 0;
				}
				else
				{
					reqQnt -= ci.qnt;
					ci.qnt = 0;
				}
			}
			i++;
		}
		if ( reqQnt > 0 ) { return -1; }
		
		i = 0;
		bool cleanupRequired = false;
		while ( i<cargo.Count )
		{
			if ( cargo[i].qnt <= 0 )
			{
				cargo.RemoveAt(i);
                cleanupRequired = true;
			}
			else
			{
				i++;
			}
		}
		
		if ( cleanupRequired ) { return 1; }
		
		return 0;
	}

	public void DestroyItemsInStation( int stationID )
	{
		for (int i=0; i<cargo.Count; i++)
		{
			if ( cargo[i].stockStationID == stationID )
			{
				cargo.RemoveAt(i);
				// Steps back because RemoveAt shifts the next entry into slot i.
				i--;
			}
		}
	}

	/// <summary>
	/// Works like RemoveItemFromShipCargo but ignores rarity. Eligible entries are those at
	/// currStationID, aboard, and in transit when currStationID is 0 or more. Example: needing 10
	/// from stacks of 4 and 8 empties the first, leaves 2 in the second, and returns 1.
	/// </summary>
	public int ConsumeItem( int itemType, int itemID, int qnt, int currStationID )
	{
		refreshSectorItemCount = 0.1f;
		int i = 0;
		int reqQnt = qnt;
		bool verifyTransitItems = ( currStationID >= 0 );
		while ( i<cargo.Count && reqQnt > 0 )
		{
			CargoItem item = cargo[i];

			if ( item.itemType == itemType && item.itemID == itemID )
			{
				if ( item.stockStationID == currStationID || item.stockStationID == -1 || ( verifyTransitItems && item.stockStationID <= -2 ) )		//if the item is on the station where the mission is requesting item or in the cargo
				{
					if ( item.qnt >= reqQnt )
					{
						item.qnt -= reqQnt;
						reqQnt = 0;
					}
					else
					{
						reqQnt -= item.qnt;
						item.qnt = 0;
					}
				}
			}
			i++;
		}
		if ( reqQnt > 0 ) { return -1; }

		i = 0;
		bool cleanupRequired = false;
		while ( i<cargo.Count )
		{
			if ( cargo[i].qnt <= 0 )
			{
				cargo.RemoveAt(i);
				cleanupRequired = true;
			}
			else
			{
				i++;
			}
		}
		
		if ( cleanupRequired ) { return 1; }

		return 0;
	}

	public bool ConsumeItemVerified( int itemType, int itemID, int qnt, int stationID = -1 )
	{
		refreshSectorItemCount = 0.1f;
		// Checks the total first with the same location rules, so ConsumeItem should not hit a
		// shortfall.
		int itemQnt = CheckCargoItemQuantity( itemType, itemID, stationID, (stationID>=0) );
		if ( itemQnt >= qnt )
		{
			int blah = ConsumeItem( itemType, itemID, qnt, stationID );
			if ( blah > -1 )
			{
				return true;
			}
			else
			{
				Debug.Log("ERROR consuming item!");
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// Each entry has a 50% chance to drop, since Random.Range with integers excludes the maximum.
	/// With diminishCargo, integer division by 5 turns 12 units into 2, changing the entry's qnt in
	/// place. Dropped entries stay in the cargo list.
	/// </summary>
	public void DropCargo( bool diminishCargo )
	{
		if (cargo.Count == 0) return;

		// Writes back spent ammo before quantities are copied into drops.
		UpdateAmmoBuffers();

		for (int i=0; i<cargo.Count; i++)
		{
			CargoItem item = cargo[i];

			if ( Random.Range(0,2) == 0 )
			{
				if ( diminishCargo && item.qnt > 1 )
				{
					item.qnt = item.qnt / 5;
				}

				lootSystem.InstantiateDrop( item.itemType, item.itemID, item.rarity, transform.position, item.qnt, item.pricePaid, 40f, item.shipLoadoutID );
			}
		}
	}

	void OnCollisionEnter(Collision col)
	{
		// Only the player, or a fleet member set to collect loot, picks things up.
		if ( pc != null || ( playerFleetMember != null && playerFleetMember.behavior.collectLoot ) )
		{
  			CollectItem( col.gameObject );
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if ( pc != null || ( playerFleetMember != null && playerFleetMember.behavior.collectLoot ) )
		{
			GameObject obj = other.gameObject;
			CollectItem( obj );
		}
	}
	
	public void CollectItem( GameObject obj )
	{
		Collectible collectible = obj.GetComponent<Collectible>();
		
		if ( collectible == null || !collectible.collectEnabled ) 
		{
			return;
		}

		// A filter result of 1 destroys the pickup and 2 leaves it in space; any other result
		// continues to storage.
		if ( ss.lootfilter )
		{
			int filterResult = ss.shipData.GetLootfilter().FilterLoot( collectible );

			//destroy the item
			if ( filterResult == 1 )
			{
				collectible.collectEnabled = false;
				Destroy( obj );
				return;
			}
			else if ( filterResult == 2 )	//Do nothing, ignores item
			{
				return;
			}
		}
		
		GenericCargoItem genericItem = new GenericCargoItem(collectible.itemType,collectible.itemID,collectible.rarity,null,null,null,collectible.extraData);
		
		int availableQnt = 100;

		if ( collectible.itemType == 5 && collectible.itemID == -2 ) collectible.itemID = genericItem.itemID; 	//-2 = intercom intruder, causes random pet race

		if ( genericItem.space > 0 )
		{
			// Same capacity formula as StoreItem, so the amount taken here fits when StoreItem
			// checks again.
			availableQnt = (int)( FreeSpace( (collectible.itemType==5), collectible.itemType, collectible.itemID ) / genericItem.space );
		}
		
		bool dontStoreOryx = false;
		if ( collectible.itemType == 4 )
		{
			// Ships whose class is at or above this ship's class are refused.
			if  ( (int)ShipDB.GetModel( collectible.itemID ).shipClass >= ss.shipClass )
			{
				dontStoreOryx = true;
			}
		}
		
		if ( availableQnt < 0) availableQnt = 0;
		
		int rQnt = 0;
		string itemName="";
		
		
		//if is zorcs
		bool isZorcs = (collectible.itemID == 0) && (collectible.itemType == 3);
		int qntBeforeStore =  collectible.qnt;
		if ( isZorcs )
		{

			int totalMercCut = 0;
			int mercCharCut = 0;

			for (int i = 0; pc != null && i < pc.mercenaries.Count; i++)
			{
				if ( pc.mercenaries[i] == null ) { continue; }

				// Each mercenary's cut is its cut fraction times the pickup, truncated. Example:
				// 100 with cut 0.1 gives 10 credits and adds 2 (10 / 4, truncated) to its first
				// loot weight. The player keeps 100 minus all cuts.
				mercCharCut = (int)(pc.mercenaries[i].GetComponent<AIMercenary>().aiMercChar.cut * qntBeforeStore);
				pc.mercenaries[i].GetComponent<SpaceShip>().loots[0].lootWeight += (int)(mercCharCut /4f);
				pc.mercenaries[i].GetComponent<CargoSystem>().credits += mercCharCut;
				totalMercCut += mercCharCut;
			}

			string credStr = "";
			if ( totalMercCut > 0 )
			{
				credStr = "(" + Lang.Get(5,165) + ": " + totalMercCut + ")";
			}
			
			qntBeforeStore = qntBeforeStore - totalMercCut;
			credits += qntBeforeStore;

			itemName = "("+qntBeforeStore+") " + Lang.Get(5,169) + " " + credStr ;

			if ( playerUI != null )
			{
				playerUI.UpdateUI();
			}
		}
		else
		{
			if ( availableQnt == 0 || dontStoreOryx )	//do nothing if there's no space, or if is enemy space vessel
			{
				if ( collectible.itemType == 4 )
				{
					// A refused ship gets its drag set to 0.
					collectible.GetComponent<Rigidbody>().drag = 0;
					PChar.ShowTutorial(28);
				}
				return;
			}
			
			// Partial pickup: the leftover stays on the collectible as rQnt.
			if ( qntBeforeStore > availableQnt )
			{
				rQnt =  qntBeforeStore - availableQnt;
				qntBeforeStore = availableQnt;
			}
			
			if ( qntBeforeStore > 1 )
			{
				itemName = "("+qntBeforeStore+") "+genericItem.name;
			}
			else
			{
				itemName = genericItem.name;
			}
			
			VerifySpecialLoot( collectible );

			CargoItem selectedItem = null;
			// Remembers the selection before storing and sorting, so the open inventory can
			// reselect it.
			if ( Inventory.instance.isOpen && gameObject.CompareTag("Player") )
			{
				selectedItem = Inventory.instance.GetSelectedItemIndex();
			}

			StoreItem( collectible.itemType, collectible.itemID, collectible.rarity, qntBeforeStore, collectible.pricePaid, -1, collectible.shipLoadoutID, collectible.extraData );
			if ( gameObject.CompareTag("Player") )
			{
				SortEverything();
				Inventory.instance.RefreshIfOpen( selectedItem );
			}
			
			PChar.ShowTutorial(2);
		}
			
		if ( playerUI != null && qntBeforeStore > 0 )
		{
			ss.hpBarControl.ShowFloatingText( itemName, 3, 1.5f, true );
			SoundSys.PlaySound(11, false);
		}
				
		// Collect runs for every pickup that reaches here; the object is destroyed only when
		// nothing is left, otherwise its quantity and name are updated.
		collectible.Collect();

		if ( rQnt == 0 )
		{
			collectible.collectEnabled = false;
			Destroy(obj);
		}
		else
		{
 			collectible.qnt = rQnt;
		    collectible.AdjustName();
		}
	}

	/// <summary>
	/// Each of the two crew pickups triggers its story action once, guarded by a deed count of 0
	/// that the action then raises.
	/// </summary>
	void VerifySpecialLoot( Collectible col )
	{
		if ( col.itemType == 5 && col.itemID == 1 && GameData.data.GetDeedCount("RescuedZiggyD") == 0 ) // rescue ziggy
		{
			GameData.data.AddDeed("RescuedZiggyD");
			QuestControl.instance.OpenQuestDialog( QuestDB.GetQuestRef(1604) );
		}

		if ( col.itemType == 5 && col.itemID == 11 && GameData.data.GetDeedCount("RescuedSamHolo") == 0 ) // rescue SAM
		{
			GameData.data.AddDeed("RescuedSamHolo");
			PChar.Char.CompleteQuestWithSpecialObjective(1);
			QuestControl.instance.VerifyQuestsByType( QuestObjectiveType.Special );
		}

	}

	void ValidateExtraCargoSpace()
	{
		if ( extraItemSpace == null )
		{
			extraItemSpace = new List<ExtraItemCargoSpace>();
		}
	}

	public void ResetExtraCargoSpaceInfo()
	{
		ValidateExtraCargoSpace();
		if ( extraItemSpace != null )
		{
			for (int i=0;i<extraItemSpace.Count;i++)
			{
				extraItemSpace[i].spaceAvailable = extraItemSpace[i].extraCargoSpace;
			}
		}
	}

	/// <summary>
	/// Adds to capacity only; spaceAvailable is refilled on the next ResetExtraCargoSpaceInfo.
	/// </summary>
	public void AddExtraCargoSpace( int itemID, float extraSpace )
	{
		ValidateExtraCargoSpace();

		ExtraItemCargoSpace exItem = extraItemSpace.Find(x => x.itemID == itemID); 
		
		if ( exItem == null )
		{
			extraItemSpace.Add( new ExtraItemCargoSpace( itemID, extraSpace) );
		}
		else
		{
			exItem.extraCargoSpace += extraSpace;
		}
	}

	/// <summary>
	/// The parameter is the space cost to absorb; the return value is the part left over. Only the
	/// first entry with the ID is used. Example: cost 6 with 4 available returns 2 and empties the
	/// allowance.
	/// </summary>
	public float VerifyExtraCargoSpace( int itemID, float extraSpace ) //returns remaining space after verification
	{
		float remainingSpace = extraSpace;
		ValidateExtraCargoSpace();
		for (int i=0; i<extraItemSpace.Count; i++)
		{
			if ( extraItemSpace[i].itemID == itemID )
			{
				if ( extraSpace <= extraItemSpace[i].spaceAvailable )
				{
					extraItemSpace[i].spaceAvailable -= extraSpace;
					return 0;
				}
				else
				{
					remainingSpace -= extraItemSpace[i].spaceAvailable;
					extraItemSpace[i].spaceAvailable = 0;
					return remainingSpace;
				}
			}
		}

		return remainingSpace;
	}

	/// <summary>
	/// Returns 0 for IDs without an allowance; otherwise the amount left after the last
	/// GetUsedCargoSpace pass.
	/// </summary>
	public float GetAvailableExtraCargoSpace( int itemID )
	{
		ValidateExtraCargoSpace();
		
		ExtraItemCargoSpace exItem = extraItemSpace.Find(x => x.itemID == itemID); 
		
		if ( exItem == null )
		{
			return 0;
		}
		else
		{
			return exItem.spaceAvailable;
		}

	}
}

//*********************************************************************
[System.Serializable]
public class CargoItem
{
	/// <summary>
	/// StoreItem also counts type 6 in the fleet counter; GetNameWithQnt and GetSprite give an
	/// empty name and a null sprite for it.
	/// </summary>
	[Tooltip("1 = weapons, 2 = equipment, 3 = item (goods), 4 == ship, 5 == crew member")]
	public int itemType;
	
	public int itemID;
	public int rarity = 1;
	public int qnt = 1;
	
	/// <summary>
	/// -1 means aboard, a value of 0 or more is a station ID, and -2 or below is treated as in
	/// transit.
	/// </summary>
	public int stockStationID = -1;

	/// <summary>
	/// Stays -1 until GetShipLoadout assigns a loadout.
	/// </summary>
	public int shipLoadoutID = -1;
	public float pricePaid;	//each one can influence the selling price

	public CI_Data extraData;

	/// <summary>
	/// Looks the item up each time it is read; null for anything but goods.
	/// </summary>
	public Item asItem 
	{
		get 
		{ 
			if ( itemType != 3 ) return null;
			return ItemDB.GetItem(itemID);
		}
	}
	public bool isAmmo 
	{ 
		get 
		{
			if ( asItem == null ) return false;
			return asItem.type == ItemType.Ammunition;
		}
	}	
	
	public bool isDronePart
	{
		get
		{
			return (itemType == 3 && itemID == 23);
		}
	}

	public bool isBlueprint 
	{
		get
		{
			return (itemType == 3 && itemID == 54);
		}
	}

	public CargoItem() {}
	public CargoItem( int itemType, int itemID, int rarity, int qnt, int stockStationID = -1 )
	{
		this.itemType = itemType;
		this.itemID = itemID;
		this.rarity = rarity;
		this.qnt = qnt;
		this.stockStationID = stockStationID;
	}
	
	/// <summary>
	/// Adds the rarity marker for types 1 to 3 and a count prefix when qnt is above 1. Example: 3
	/// units give the marker followed by "(3) name".
	/// </summary>
	public string GetNameWithQnt()
	{
		string cargoContent = string.Empty;
		
		string rarityStr = "";
		if ( itemType <= 3 )	//add rarity color to weapons, equipment and items
		{
			rarityStr = GameOptions.GetColorblindTier( rarity );
		}
		
		if (itemType == 1)	//build weapon string
		{
			cargoContent = GameData.data.weaponList[itemID].GetNameModified( rarity, 0, false );
		}
		
		if (itemType == 2)	//build equipment string
		{	
			cargoContent = EquipmentDB.GetEquipment(itemID).GetNameModified( rarity, 0, false );
		}

		if (itemType == 3)	//build commerce item string,
		{
			cargoContent = ItemDB.GetItemNameModified( ItemDB.GetItem(itemID),0,false, extraData );
		}

		if (itemType == 4)	//build space ship string
		{
			cargoContent = ShipDB.GetModel( itemID ).GetModelNameModified(0);
		}

		if (itemType == 5)	//build crew member string
		{
			cargoContent = CrewDB.GetCrewMember( itemID ).GetNameModified( 14, false );
		}

		if ( qnt > 1 )
		{
			return rarityStr + "(" + qnt + ") " + cargoContent;
		}
		else
		{
			return rarityStr + cargoContent;
		}
	}

	public Sprite GetSprite()
	{
		if (itemType == 1)
		{
			return ObjManager.GetSprite("Sprites/"+GameData.data.weaponList[itemID].spriteName);
		}
		if (itemType == 2)
		{
			return EquipmentDB.GetEquipment(itemID).sprite;
		}
		if (itemType == 3)
		{
			return ItemDB.GetItem(itemID).sprite;
		}
		if (itemType == 4)
		{
			return ShipDB.GetModel(itemID).image;
		}
		if (itemType == 5)
		{
			return PortraitDB.Get( CrewDB.GetCrewMember(itemID).aiChar.imgIndex );
		}
		return null;
	}

	/// <summary>
	/// Creates a loadout on first call and keeps its ID, so later calls return the same loadout.
	/// </summary>
	public SpaceShipData GetShipLoadout() //null if not a ship
	{
		if ( itemType != 4 ) return null;
		if ( shipLoadoutID == -1 )
		{
			shipLoadoutID = GameData.data.NewShipLoadout( this );
		}
		return GameData.data.GetShipLoadout( shipLoadoutID );
	}

	/// <summary>
	/// Copies the fields into a new entry; extraData is the same object reference, not a copy.
	/// </summary>
	public CargoItem Clone()
	{
		return new CargoItem{ itemType = itemType,
				itemID = itemID,
				rarity = rarity,
				qnt = qnt,
				pricePaid = pricePaid,
				stockStationID = stockStationID,
				shipLoadoutID = shipLoadoutID,
				extraData = extraData };
	}
}
