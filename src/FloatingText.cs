using UnityEngine;

public class FloatingText : MonoBehaviour
{
	public float lifetime = 1f;

	float step = 150;

	void Start ()
	{
		// lifetime is read only here, so later changes do not delay destruction.
		Destroy (gameObject, lifetime);
	}

	// Update is called once per frame
	void Update ()
	{
		// It rises 150 units per second, about 150 units over the default lifetime.
		transform.Translate (new Vector3(0, step, 0) * Time.deltaTime);
	}
}
