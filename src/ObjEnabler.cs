using UnityEngine;

// CutSceneControl enables obj when the ship heads for waypoint
[System.Serializable]
public class ObjEnabler
{
    /// <summary>
    /// Each entry pairs one object with the one waypoint that enables it.
    /// </summary>
    public GameObject obj;
    public Transform waypoint;
}
