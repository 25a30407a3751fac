// Item categories (Item.type, market order 0 to 8). Some values double as the cargo item type of what they stand for:
// WeaponConstruction/ShipEquipmentConstruction (blueprints), Ammunition (items), CrewMember (crew).
public enum ItemType
{
    Metal = 0,
    WeaponConstruction = 1,
    ShipEquipmentConstruction = 2,
    Ammunition = 3,
    Food = 4,
    CrewMember = 5,
    /// <summary>
    /// Crystal is checked by LootSystem for crystal XP and by faction 1 station markets.
    /// </summary>
    Crystal = 6,
    Package = 7,
    Blueprint = 8
}
