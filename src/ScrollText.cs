/*
 * Places the first child panel half this rect's height below centre, then raises it by scrollSpeed
 * units per second, scaled by frame time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollText : MonoBehaviour{
	RectTransform textPanel;
	Vector3 currPos;

	public float scrollSpeed = 10f;
	
    void Start()
    {
        textPanel = transform.GetChild(0).GetComponent<RectTransform>();
        currPos = textPanel.localPosition;
        currPos.y = -GetComponent<RectTransform>().rect.height/2;
        textPanel.localPosition = currPos;
    }

    void Update()
    {
    	currPos.y+=scrollSpeed*Time.deltaTime;
        textPanel.localPosition = currPos;
    }
}
