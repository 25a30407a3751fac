/*
 * Syncs the grid toggle with a stored preference (default 1, shown) and, on change, saves it and
 * refreshes the minimap.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScannerUIControl : MonoBehaviour{
	public Toggle GridToggle;
	void Start()
	{
		if(GridToggle!=null) GridToggle.isOn=(PlayerPrefs.GetInt("ShowSectorMapGrid",1)==1);
	}

	public void SetShowGrid()
	{
		if(GridToggle!=null)
		{	
			PlayerPrefs.SetInt("ShowSectorMapGrid", GridToggle.isOn?1:0);
			MinimapControl.instance.ShowHide();
		}else{
			Debug.Log("ERROR: No Grid Toggle attached.");
		}
	}
}
