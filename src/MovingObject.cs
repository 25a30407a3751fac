/*
 * Launches this object from its spawn point toward a random point about 6500 units off along one
 * of four directions on the y = 0 plane, spins its "model" child, and every two seconds asks the
 * current sector whether it has left range, destroying it if so.
 */
using UnityEngine;

public class MovingObject : MonoBehaviour {

	float count = 0.1f;
	Transform modelTrans;

	Vector3 rotateVec;

	// Use this for initialization
	void Start () {
		Vector3 pos = transform.position;

		modelTrans = transform.Find("model");


		rotateVec = Random.rotation.eulerAngles;

		// Random.Range with ints excludes the upper bound, so rnd is 1 to 4 and exactly one branch
		// sets the target.
		int rnd = Random.Range(1,5);
		if (rnd == 1)
		{
			pos.x -= 6500;
			pos.z = Random.Range(-2000, 2000);
		}
		if (rnd == 2)
		{
			pos.x += 6500;
			pos.z = Random.Range(-2000, 2000);
		}
		if (rnd == 3)
		{
			pos.z -= 6500;
			pos.x = Random.Range(-3000, 3000);
		}
		if (rnd == 4)
		{
			pos.z += 6500;
			pos.x = Random.Range(-3000, 3000);
		}
	
		pos.y = 0;
		transform.LookAt(pos);
		
		transform.GetComponent<Rigidbody>().AddForce(transform.forward * 30, ForceMode.Impulse);
	}
	
	// Update is called once per frame
	void Update () {

		modelTrans.Rotate(rotateVec * Time.deltaTime); 

		count -= Time.deltaTime;

		if (count <= 0)
		{
			if (GameData.data.GetCurrentSector().PosChange(transform.position, 2000) != Vector2.zero)
			{
				Destroy (gameObject);
			}
			count = 2;
		}

	}
}
