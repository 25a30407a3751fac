/*
 * Builds display and crafting data for cargo entries from their type and ID. The CI_Data
 * subclasses carry the extra data that tells two otherwise equal items apart: a stored ship
 * loadout, a blueprint target or a package number. Comparison goes through CI_Data.Matches.
 * GenericCargoItem looks up the item's database by its type and copies its name, sprite, space,
 * price and description string into one flat object. A blueprint's CI_Data_Blueprint is turned
 * back into a GenericCargoItem to name what it crafts. ExtraItemCargoSpace pairs an item ID with
 * an amount of extra cargo space and the part of it still available.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

#region CRAFTING ITEM DATA
[System.Serializable]
public class CI_Data
{
    /// <summary>
    /// The base class returns null, so only subclasses that override it can be shown as a cargo
    /// item of their own; in this code that is just the blueprint.
    /// </summary>
    public virtual GenericCargoItem genItem
    {
        get
        {
            return null;
        }
    }

    public virtual bool Equals(CI_Data other)
    {
        return other == null || other != null;
    }

    // Check if both blueprints are either null or equal
    public static bool Matches(CI_Data data1, CI_Data data2)
    {
        // Both null
        if (data1 == null && data2 == null)
        {
            return true;
        }

        // Check equality of 1 data to the other one
        if (data1 != null && data1.Equals(data2))
        {
            return true;
        }

        // Check equality of other data to the first one
        if (data2 != null && data2.Equals(data1))
        {
            // Trying the other direction lets the non-null argument's override decide even when it
            // is the second one. For example, Matches(null, blueprint) gets here, calls
            // blueprint.Equals(null), gets false and returns false.
            return true;
        }

        return false;
    }
}

[System.Serializable]
public class CI_Data_ShipLoadout : CI_Data
{
    public int shipLoadoutID; // GameData.SpaceShipData CAN be compared

    public CI_Data_ShipLoadout(int newShipLoadoutID)
    {
        shipLoadoutID = newShipLoadoutID;
    }

    public override bool Equals(CI_Data other)
    {
        // Both the type and the loadout ID must match, so a package or blueprint holding the same
        // number is not equal.
        if (other != null && other is CI_Data_ShipLoadout &&
            (other as CI_Data_ShipLoadout).shipLoadoutID == shipLoadoutID)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Builds the predefined loadout for the given ship model, stores it as a new ship loadout
    /// and returns the data pointing to it. Returns null if the model has no predefined loadout.
    /// </summary>
    /// <param name="modelID"></param>
    public static CI_Data_ShipLoadout Generate(int modelID)
    {
        // Only this model ID has a predefined loadout; any other ID skips the block and returns
        // null.
        if(modelID == 56)
        {
            SpaceShipData predef = new SpaceShipData();
            predef.shipModelID = 56;
            predef.energyLevels[0] = 2;
            predef.energyLevels[1] = 2;
            predef.energyLevels[2] = 1;

            predef.weapons.Add(new EquipedWeapon(49, 0, KeyCode.Mouse1, 0f, 3));
            predef.weapons.Add(new EquipedWeapon(11, (sbyte)2, KeyCode.Mouse0, 0f, 3));
            predef.weapons.Add(new EquipedWeapon(11, (sbyte)1, KeyCode.Mouse0, 0.5f, 3));
            predef.weapons.Add(new EquipedWeapon(10, (sbyte)3, KeyCode.Mouse2, 0f, 2));

            predef.equipments.Add(new InstalledEquipment(29, 2, 2));
            predef.equipments.Add(new InstalledEquipment(110, 2, 1));
            predef.equipments.Add(new InstalledEquipment(44, 3, 1));
            predef.equipments.Add(new InstalledEquipment(85, 2, 1));
            predef.equipments.Add(new InstalledEquipment(126, 3, 1));
            predef.equipments.Add(new InstalledEquipment(14, 2, 1));
            predef.equipments.Add(new InstalledEquipment(23, 3, 1));
            predef.equipments.Add(new InstalledEquipment(168, 2, 1));
            predef.equipments.Add(new InstalledEquipment(175, 2, 1));
            predef.equipments.Add(new InstalledEquipment(117, 3, 3, KeyCode.Alpha4));
            predef.equipments.Add(new InstalledEquipment(53, 2, 2));
            predef.equipments.Add(new InstalledEquipment(55, 2, 2));
            predef.equipments.Add(new InstalledEquipment(27, 3, 1));
            predef.equipments.Add(new InstalledEquipment(47, 3, 1));
            predef.equipments.Add(new InstalledEquipment(30, 3, 1, KeyCode.L));


            // cargo
            predef.cargo.Add(new CargoItem(3, 23, 1, 10));

            // members
            predef.members.Add(new AssignedCrewMember(28, CrewPosition.Gunner, 3));

            predef.enhancements = new List<int>();
            predef.enhancements.Add(94);
            predef.enhancements.Add(101);
            predef.enhancements.Add(80);

            // This is called on the predefined data before it is stored, so the stored copy
            // already includes that state.
            predef.SaveAEState(13);

            // A new loadout ID is reserved with null data and then filled with the predefined
            // ship. Each call for this model therefore creates another stored loadout, and the
            // returned object holds only its ID.
            int loadoutID = GameData.data.NewShipLoadout(null);
            GameData.data.SetShipLoadout(predef, loadoutID);

            return new CI_Data_ShipLoadout(loadoutID);
        }

        return null;
    }
}

[System.Serializable]
public class CI_Data_Blueprint : CI_Data
{
    public int itemType; // CargoItemType.___ 
    public int itemID; // weaponID || equipmentID || modelID (Not itemID)

    public CI_Data_Blueprint(int newItemType, int newItemID)
    {
        itemType = newItemType;
        itemID = newItemID;
    }

    public override bool Equals(CI_Data other)
    {
        if (other != null && other is CI_Data_Blueprint &&
            (other as CI_Data_Blueprint).itemType == itemType && (other as CI_Data_Blueprint).itemID == itemID)
        {
            return true;
        }

        return false;
    }

    public override GenericCargoItem genItem
    {
        get
        {
            // A new GenericCargoItem is built on each access, always with rarity 1 and no extra
            // data.
            return new GenericCargoItem(itemType, itemID, 1);
        }
    }
}

[System.Serializable]
public class CI_Data_Package : CI_Data
{
    public int packageID;

    public CI_Data_Package()
    {
        // Each default construction takes the next package ID from GameData; the other constructor
        // restores a known ID without using up a new one.
        packageID = GameData.data.NextPackageID();
    }

    public CI_Data_Package(int existingPackageID)
    {
        packageID = existingPackageID;
    }

    public override bool Equals(CI_Data other)
    {
        if (other != null && other is CI_Data_Package &&
            (other as CI_Data_Package).packageID == packageID)
        {
            return true;
        }

        return false;
    }
}
#endregion

public class GenericCargoItem
{
    public int itemType;
    public int itemID;
    public int rarity;
    public string name;
    /// <summary>
    /// For example, with qnt 3 this returns "(3) " followed by the name, and with qnt 1 or 0 it
    /// returns the plain name.
    /// </summary>
    public string nameWithQnt(int qnt)
    {
        if(qnt > 1)
        {
            return "(" + qnt + ") " + name;
        }

        return name;
    }
    public Sprite sprite;
    public float space;
    public int techLevel;          // If it's a blueprint, this is the level of the crafted item. Else, the crafted item is complex enough that you need a small amount of your own at cargo, right?
    public string str;
    public float unitPrice;
    public string rawName;
    public ReputationRequisite reputationReq;
    public int itemLevel = 1;       // The item level displayed for items (Equipment and weapons)
    public bool hasReputationReq = true;
    public int rarityFrameColor;
    public int craftingYield = 1;   // How much does the item yield when crafted. For stackable items (like supplies), how much do you need at cargo to do it or to coexist with a blueprint. For non-stackable items, this should always be 1.
    public CI_Data extraData;

    // Copy of the reference item! These are meant to be copied, so not wrong! Do not remove
    public GenericCargoItem(int itemType, int itemID, int rarity, List<MarketItem> market = null, ShipModelData currModel = null,
        SpaceShip ss = null, CI_Data extraData = null)
    {
        this.itemType = itemType;
        this.itemID = itemID;
        this.rarity = rarity;

        // The item type chooses which database fills the fields. A type with no case leaves only
        // the three constructor values set and every other field at its default.
        switch (itemType)
        {
            case CargoItemType.Weapon:
                TWeapon weap = GameData.data.weaponList[itemID];
                name = weap.GetNameModified(rarity);
                rawName = weap.name;
                sprite = ObjManager.GetSprite("Sprites/" + weap.spriteName);
                space = weap.space;
                techLevel = weap.techLevel;
                itemLevel = (int)weap.ItemLevelModified(rarity);
                hasReputationReq = weap.CheckReputationRequisite();
                reputationReq = weap.repReq;
                // The market only switches a flag in the description string; the price comes from
                // the weapon and the rarity alone.
                str = TWeapon.GetWeaponString(weap, rarity, true, (market != null), ss);
                unitPrice = weap.price(rarity);
                rarityFrameColor = rarity;
                break;
            case CargoItemType.Equipment:
                Equipment equi = EquipmentDB.GetEquipment(itemID);
                name = equi.GetNameModified(rarity);
                hasReputationReq = equi.CheckReputationRequisite();
                reputationReq = equi.repReq;
                rawName = equi.equipName;
                sprite = equi.sprite;
                space = equi.space;
                techLevel = equi.techLevel;
                itemLevel = equi.itemLevel;

                // Without a current model, a fixed class value of 7 is passed to build the
                // equipment string.
                if(currModel == null)
                {
                    str = EquipmentDB.GetEquipmentString(itemID, rarity, 7, (market != null));
                }
                else
                {
                    str = EquipmentDB.GetEquipmentString(itemID, rarity, (int)currModel.shipClass, (market != null));
                }

                unitPrice = equi.price * ItemDB.GetRarityPriceMultiplier(rarity);
                rarityFrameColor = rarity;
                break;
            case CargoItemType.Item:
                Item item = ItemDB.GetItem(itemID);
                // The extra data is kept only for the Item and Model cases; in the other cases
                // extraData stays null whatever was passed.
                this.extraData = extraData;

                if (itemID == 54 && extraData is CI_Data_Blueprint)
                {
                    // The child is built without extra data, so its name is the plain name of the
                    // crafted item, which is then shown after the blueprint label.
                    GenericCargoItem child = extraData.genItem;

                    // id54 is the blueprint of itself! This would be an infinite loop
                    if (child != null && child.itemType == 3 && child.itemID == 54)
                    {
                        // Breaking out here also skips the sprite, space, price and string
                        // assignments below, so they stay at their defaults.
                        rawName = name = "ERROR! Blueprint of blueprint - loop.";
                        break;
                    }

                    name = "<b>" + ColorSys.cyan + Lang.Get(3, 108) + "</color></b>: " + child.name;
                    rawName = name;
                }
                else
                {
                    name = ItemDB.GetItemNameModified(item);
                    rawName = item.itemName;
                }

                sprite = item.sprite;
                space = item.weight;
                // The rarity passed to the constructor is replaced by the item's own rarity, and
                // the frame color below follows the item's rarity too.
                this.rarity = item.rarity;

                // When the player character's SK entry at index 22 equals 1, metal items take half
                // their weight in space; for example, a weight of 4 gives a space of 2.
                if(item.type == ItemType.Metal && PChar.Char.SK[22] == 1)
                {
                    space *= 0.5f;
                }

                str = ItemDB.GetItemString(itemID, 0, true, extraData);
                rarityFrameColor = item.rarity;

                // Without a market list, items get a unit price of 0, unlike weapons, equipment
                // and models, whose prices come from their own data.
                if (market != null)
                {
                    unitPrice = MarketSystem.GetMarketPrice(item, market);
                } else
                {
                    unitPrice = 0f;
                }

                // Non-craftable items get a yield of 0 instead of the field's default of 1.
                craftingYield = item.craftable ? item.craftingYield : 0;
                itemLevel = item.itemLevel;

                break;
            case CargoItemType.Model:
                ShipModelData model = ShipDB.GetModel(itemID);
                this.extraData = extraData;
                name = model.GetModelNameModified();
                rawName = model.modelName;
                hasReputationReq = model.CheckReputationRequisite();
                reputationReq = model.repReq;
                sprite = model.image;
                // The ship data for the comparison string comes from the given SpaceShip, or is
                // null when none is given.
                str = ShipDB.GetModelString(itemID, currModel, (market != null), false, ss != null ? ss.shipData : null);
                unitPrice = model.price;
                space = model.spaceOcupied;
                rarityFrameColor = model.rarity;
                this.rarity = model.rarity;
                itemLevel = model.sortPower;
                break;
            case CargoItemType.Crew:

                int sectorLevel = GameData.data.GetCurrentSector().level;

                CrewMember member;

                // An ID of -2 creates a new crew member scaled to the current sector's level. Its
                // real ID replaces itemID, so later lookups find that member.
                if (itemID == -2)
                {
                    member = CrewDB.CreateCrewMember(sectorLevel, 2, 4);
                    this.itemID = member.id;
                } else
                {
                    member = CrewDB.GetCrewMember(itemID);
                }

                if(member == null)
                {
                    // Callers can tell an empty crew slot by this type value; the rest of the
                    // fields stay at their defaults.
                    this.itemType = 99; // No one here
                    return;
                }

                name = member.GetNameModified(14, false);
                rawName = name;
                sprite = PortraitDB.Get(member.aiChar.imgIndex);
                space = 1f;
                str = member.GetString(CrewPosition.None, ss);
                rarityFrameColor = 1;
                this.rarity = member.rarity;
                break;
            default:
                break;
        }
    }

    public void UpdateStringForSpaceship(ShipModelData currModel, List<MarketItem> market, SpaceShipData shipData)
    {
        // This assumes itemID is a ship model ID. Only the name, reputation, sprite and string are
        // refreshed, with the string built against the given ship data; price, space and rarity
        // keep their earlier values.
        ShipModelData model = ShipDB.GetModel(itemID);
        name = model.GetModelNameModified();
        rawName = model.modelName;
        hasReputationReq = model.CheckReputationRequisite();
        reputationReq = model.repReq;
        sprite = model.image;
        str = ShipDB.GetModelString(itemID, currModel, (market != null), false, shipData);
    }

    public List<CraftMaterial> GetCraftingMaterials(int tier)
    {
        List<CraftMaterial> ingredients = new List<CraftMaterial>();

        // Each type is checked on its own. Crew and unknown types fall through every check and
        // return the empty list created above.
        if (itemType == CargoItemType.Weapon)
        {
            ingredients = GameData.data.weaponList[itemID].GetCraftingMaterials();
        }

        if (itemType == CargoItemType.Equipment)
        {
            ingredients = EquipmentDB.GetEquipment(itemID).GetCraftingMaterials();
        }

        if (itemType == CargoItemType.Item)
        {
            ingredients = ItemDB.GetItem(itemID).GetCraftingMaterials();
        }
        if (itemType == CargoItemType.Model)
        {
            ingredients = ShipDB.GetModel(itemID).GetCraftingMaterials();
        }

        // Add the extra components for weapons and equipment if the item is advanced
        if(itemType <= 2 && tier > 1)
        {
            Crafting.AddComponentsForExtraTier(tier, this, ingredients);
        }

        return ingredients;
    }
}

public class ExtraItemCargoSpace
{
    public int itemID;
    public float extraCargoSpace;
    /// <summary>
    /// This starts equal to the full extra space, while extraCargoSpace keeps the original amount.
    /// </summary>
    public float spaceAvailable; // Dynamic value

    public ExtraItemCargoSpace(int newItemID, float newExtraCargoSpace)
    {
        itemID = newItemID;
        extraCargoSpace = newExtraCargoSpace;
        spaceAvailable = extraCargoSpace;
    }
}
