using System.Collections.Generic;
using UnityEngine;/*
	The classes contained in this file are used to represent the clouds that appear on nebula sectors.
	Nebula sectors are able to contain several nebula clouds. Each nebula cloud contains several nebula cloud
	parts, which can be either a primary or secondary cloud (If it's a secondary cloud, it will have an
	additional light and a nebula trigger to slow down the player)
*/[System.Serializable]
public class NebulaCloud{

	public int centerX, centerY;
	public float colorHue;

	public List<NebulaCloudPart> parts;

	int[,] matrix = new int[3,3];

	public NebulaCloud( int crdX, int crdY, bool isNebulaSector){
		centerX = crdX;
		centerY = crdY;

		parts = new List<NebulaCloudPart>();

		NebulaCloudPart ncp;

		int partsAmount = Random.Range(1, 10); // one nebula cloud can have between 1 and 9 nebula cloud parts
		if(isNebulaSector) partsAmount = 9; // If this sector is a nebula sector, it should be filled with nebula clouds

		colorHue = Random.Range(0.01f, 1f);

		Coordenates crds = new Coordenates(0,0);
		crds.x = 1;
		crds.y = 1;

		ncp = new NebulaCloudPart(0,crds); // every nebula cloud must have one primary cloud in the center
		parts.Add(ncp);
		if( Random.Range(1,11) <=5 ){ // Chance of spawning a secondary cloud on the center
			ncp = new NebulaCloudPart(1,crds); // secondary nebula cloud has 50% chance to spawn in the center
			parts.Add(ncp);
		}
		// The center tile is marked taken before the loop, so GetPartCoords never picks it again.
		matrix[1,1] = 1;

		// Starts at 1 because the center part already counts as one. With partsAmount at 9, all
		// nine tiles of the 3x3 grid get filled.
		for(int i=1;i<partsAmount;i++){
			crds = GetPartCoords();

			ncp = new NebulaCloudPart(0,crds);
			parts.Add(ncp);
			if( Random.Range(1,11) <=5 ){ // 50% chance of spawning a secondary cloud along with a primary cloud
				ncp = new NebulaCloudPart(1,crds);
				parts.Add(ncp);
			}
			matrix[crds.x, crds.y] = 1;
		}
	}

	// Used to decide in which tile the nebula cloud part shoud be placed
	Coordenates GetPartCoords(){
		Coordenates crds = new Coordenates(0,0);

		int x = Random.Range(0,3);
		int y = Random.Range(0,3);

		// This only ends while a free tile remains. partsAmount is at most 9, so the last pass
		// still has exactly one free tile.
		while(matrix[x,y] == 1){ // prevents multiple clouds from spawning on the same tile
			x = Random.Range(0,3);
			y = Random.Range(0,3);
		}

		crds.x = x;
		crds.y = y;

		return crds;
	}

}

// Sub-class of NebulaCloud
[System.Serializable]
public class NebulaCloudPart{

	public int type; // 0 == primary cloud ; 1 == secondary cloud (contains a light and a nebula trigger)

	public int x, y;
	public float sizeX, sizeY;
	public float yRotation;

	public NebulaCloudPart( int newType, Coordenates crds){
		type = newType;

		// Shifts grid indices 0..2 to -1..1 so the center tile sits at offset 0. After the scaling
		// below, x and y are -300, 0 or 300.
		x = crds.x-1;
		y = crds.y-1;

		sizeX = Random.Range(0.6f, 1.3f);
		sizeY = Random.Range(0.6f, 1.3f);
		// The int overload excludes the max, so this is whole degrees from 1 to 359.
		yRotation = Random.Range(1, 360);

		x *= 300;
		y *= 300;
	}
}
