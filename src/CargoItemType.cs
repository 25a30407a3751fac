// CargoItem.itemType / LootStruct.itemType codes
public static class CargoItemType
{
    public const int Weapon = 1;
    public const int Equipment = 2;
    public const int Item = 3;
    public const int Model = 4;
    /// <summary>
    /// 5 is the value AssignCaptainDialog checks to list crew members.
    /// </summary>
    public const int Crew = 5;
}
