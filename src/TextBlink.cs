/*
 * Flashes a UI Text between its starting colour and blinkColor, switching every timeCooldown
 * seconds, with the first switch after 0.1 seconds.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextBlink : MonoBehaviour {

	private float timeCount = 0.1f;

	public Color blinkColor = Color.red;
	private Color baseColor;

	public float timeCooldown = 0.3f;
	private int colorStatus = 1;

	private Text textGO;

	// Use this for initialization
	void Start () 
	{
		textGO = GetComponent<Text>();
		baseColor = textGO.color;
	}
	
	// Update is called once per frame
	void Update () 
	{
		timeCount -= Time.deltaTime;

		if (timeCount <= 0)
		{
			if (colorStatus == 1)
			{
				textGO.color = blinkColor;
			}
			else
			{
				textGO.color = baseColor;
			}

			// colorStatus alternates between 1 and -1, so the next tick picks the other colour.
			colorStatus *= -1;

			timeCount = timeCooldown;
		}
	}
}
