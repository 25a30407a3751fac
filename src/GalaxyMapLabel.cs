/*
 * Keeps a UI label pinned over its owner on the galaxy map camera each frame, shrinking it as the
 * map zooms out, and destroys the label once the owner is gone.
 */
using UnityEngine;
using UnityEngine.UI;

public class GalaxyMapLabel : MonoBehaviour {

    public Transform owner;

    private Camera mapCamera;
    public float maxLabelDistance = 75;

    void Awake() {
        mapCamera = GameObject.FindGameObjectWithTag("GalaxyMap").transform.Find("Camera").GetComponent<Camera>();
    }
        
    void LateUpdate() {
        if (owner != null) {
            SetPosition();
        }
        else {
            Destroy(gameObject, 0.8f);
        }
    }

    public void SetPosition() {
        if (mapCamera != null) {
            Vector3 position = mapCamera.WorldToScreenPoint(owner.position);
            transform.position = position;

            // Scale falls from 1.2 at orthographic size 3 to 0.5 at size 30, and Lerp clamps
            // outside that range; size 16.5 gives 0.85, and sizes at or past maxLabelDistance give
            // 0.
            float newScale = Mathf.Lerp(1.2f, 0.5f, (mapCamera.orthographicSize - 3) / 27);

            if (mapCamera.orthographicSize >= maxLabelDistance) {
                newScale = 0;
            }

            transform.localScale = new Vector3(1, 1, 1) * newScale;
        }
    }

}
