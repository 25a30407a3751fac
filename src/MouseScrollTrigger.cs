/*
 * Scrolls the nearest ScrollRect on this object or an ancestor with the mouse wheel while
 * SetEnableScroll has turned scrolling on, in steps that grow with the scrollbar handle size.
 */
using UnityEngine;
using UnityEngine.UI;

public class MouseScrollTrigger : MonoBehaviour
{
	private ScrollRect scroll;
	private bool scrollEnabled;
	
	void Start ()
	{
		Transform pai = transform;
		this.scroll = pai.GetComponent<ScrollRect>();

		while(this.scroll == null && pai.parent != null)
		{
			pai = pai.parent;
			this.scroll = pai.GetComponent<ScrollRect>();
		}
		
		if(this.scroll == null) 
		{
			Debug.Log ("ERROR: ScrollRect not found.");
			this.enabled = false;
		}
	}
	
	public void SetEnableScroll(bool mode)
	{
		this.scrollEnabled = mode;
	}
	
	void Update ()
	{
		if(scrollEnabled)
		{
			float x = Input.GetAxis ("Mouse ScrollWheel");
			if(x != 0)
			{
				// Handles at or below half size step 0.08; a handle of 0.9 steps Lerp(0.08, 0.5,
				// 0.4) = 0.248.
				float multiplier = this.scroll.verticalScrollbar.size - 0.5f;
				if(multiplier < 0) multiplier = 0;
				float diff = Mathf.Lerp(0.08f, 0.50f, multiplier);
				
				if(x > 0)
					this.scroll.verticalScrollbar.value += diff;
				
				if(x < 0) 
					this.scroll.verticalScrollbar.value -= diff;
			}
		}
	}
}
