/*
 * Pulses the object's scale between minScale and maxScale times its starting scale. SetColor tints
 * the material with the fixed iconAlpha.
 */
using UnityEngine;

public class SizeVariation : MonoBehaviour 
{
	public float speed = 4.0f;
	public float minScale = 1.0f;
	public float maxScale = 2.0f;
    public float iconAlpha = 0.3f;
    private Vector3 size;
	private float scale = 1.0f;
	private float inc = 1.0f;

    void Start()
    {
        size = transform.localScale;
    }

    public void SetColor(Color color)
    {
        color.a = iconAlpha;
        GetComponent<MeshRenderer>().material.SetColor("_TintColor", color);

    }

	void Update () 
    {
        if (scale < minScale)
        {
            inc = 1;
        }

        if (scale > maxScale)
        {
            inc = -1;
        }

        // Direction flips only after the scale passes a bound, so it can overshoot by one frame's
        // step. At speed 4 the scale goes from 1 to 2 in a quarter second.
        scale += Time.deltaTime * speed * inc;
        transform.localScale = size * scale;
	}
}
