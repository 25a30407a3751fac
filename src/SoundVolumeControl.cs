/*
 * Keeps this object's AudioSource volume equal to SoundSys.SFXvolume, applying it at Awake and on
 * every volume-change event until destroyed.
 */
using UnityEngine;

public class SoundVolumeControl : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		SoundSys.OnChangeVolume += UpdateVolume;
        UpdateVolume();
	}
	
	private void OnDestroy()
	{
		SoundSys.OnChangeVolume -= UpdateVolume;
	}	
	
	private void UpdateVolume()
	{
		GetComponent<AudioSource>().volume = SoundSys.SFXvolume;
	}
}
