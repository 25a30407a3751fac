//Ids of single equipments (Equipment.id) that the code installs or looks for by name.
public enum EquipmentID{
	/// <summary>
	/// Values must match Equipment.id of the assets; missing numbers are ids not listed here.
	/// </summary>
	AstrogationComputer = 2,
	BasicPrimaryGeneratorEnhanced = 4,
	AdvancedPrimaryGeneratorEnhanced = 5,
	MinorOptimizer = 6,
	MajorOptimizer = 7,
	CargoBayUpgrade = 8,
	JukingSystem = 17,
	Deflector = 18,
	WeaponHeatSink = 19,
	Spotlights = 21,
	MissileCIWSSpeedLoader = 25,
	EnhancedSignalIntensifier = 26,
	Autostabilizer = 27
}//end of enum EquipmentID
