//Item ids of the misc cargo category (23: drone parts)
public enum MiscCat{
	/// <summary>
	/// The value is used as an item id, so it must not be renumbered.
	/// </summary>
	other = 23
}//end of enum MiscCat
