/*
 * Links a scene object to its DriftingObject record. Once a second it copies the world x and z,
 * truncated to ints, into the record, and it can also mark the record detected or ask the
 * GameManager to drop it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class DriftingObjectControl : MonoBehaviour
{
    public DriftingObject driftObj;

    void Start()
    {
        InvokeRepeating("UpdatePosition", 1f, 1f);
    }

    public void UpdatePosition()
    {
        if (driftObj != null)
        {
            driftObj.x = (int)transform.position.x;
            driftObj.y = (int)transform.position.z;
        }
    }

    public void RemoveFromMemory()
    {
        if (GameManager.instance != null)
        {
            GameManager.instance.RemoveDriftingObject(driftObj);
        }
    }

    public void SetAsDetected()
    {
        if (driftObj != null)
        {
            driftObj.detected = true;
        }
    }
}
