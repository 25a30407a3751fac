/*
 * Holds shared static arrays of ship class and role definitions.
 */
using UnityEngine;

public class GameDefinitions {
	public static ShipClassDefinition[] shipClassDef;
	public static ShipRoleDefinition[] shipRoleDef;


}
