/*
 * Finds the owning Entity by searching this transform and then each parent up to the root,
 * retrying in Start if none was found.
 */
using UnityEngine;

public class ColliderControl : MonoBehaviour {

	public Entity ownerEntity;

	void Awake() {
		this.Setup();
	}

	void Start () {
		if(this.ownerEntity == null)
			this.Setup();
	}

	void Setup() {
		Transform currparent = transform;
		this.ownerEntity = currparent.GetComponent<Entity>();
		while(this.ownerEntity == null && currparent.parent != null) {
			currparent = currparent.parent;
			this.ownerEntity = currparent.GetComponent<Entity>();
		}
	}
}
