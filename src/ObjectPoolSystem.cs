/*
 * Reuses spawned effect objects through a queue instead of creating a new one each time. Setup
 * must run first to create the queue and set the parent transform. GetPooledObject takes a queued
 * object if there is one, or creates a new one, then sets up its FXControl with this pool.
 * AddPooledObject puts an object back in the queue for later reuse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ObjectPoolSystem
{
	public GameObject objToSpawn;
	public ObjectType type;

	public Transform objGroup;
	Queue<GameObject> pool;

	/* -------------------------------------------------------------------------------*/
	public void Setup (Transform newGroup)
	{
		//Prepara a lista
		pool = new Queue<GameObject> ();
		objGroup = newGroup;
	}

	//returns GameObject
	public GameObject GetPooledObject (Vector3 point, bool soundEnabled)
	{
		GameObject newObject;

		// Only new objects get the rotation and parent; a reused object keeps its own and has only
		// its position moved.
		if (pool.Count == 0) {
			//Cria novo objeto
			newObject = GameObject.Instantiate (objToSpawn, point, new Quaternion (0, 0, 0, 0), objGroup);
			newObject.GetComponent<FXControl> ().Setup (this, soundEnabled);
		} else {
			//Pega objeto existente
			newObject = pool.Dequeue ();
			newObject.transform.position = point;
			// Setup is called again on reused objects too, so each use gets this pool and the
			// current sound flag.
			newObject.GetComponent<FXControl> ().Setup (this, soundEnabled);
		}
		return newObject;
	}
	public void AddPooledObject (GameObject obj)
	{
		pool.Enqueue (obj);
	}
}
