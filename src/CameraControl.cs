/*
 * Each frame eases the field of view toward the zoomFOV entry that zoomLevel picks. While a shake
 * runs, it also jitters the camera's local position in its x-z plane around where it sat at Awake.
 * Shake calls only ever raise the running amount, which then decays to zero; StopShake ends it at
 * once.
 */
using UnityEngine;

public class CameraControl : MonoBehaviour
{
    [Tooltip("Field of view per zoom level (zoomLevel = ship class - 1)")]
    public float[] zoomFOV = new float[] { 40f, 45f, 50f, 56f, 63f, 70f };
    public float zoomSpeed = 2f;
    public float maxShake = 3f;
    public float shakeDecay = 4f;
    public int zoomLevel;
    private float shakeAmount;
    private Vector3 basePosition;
    private Camera cam;
    private Transform background;

    private void Awake()
    {
        this.cam = base.GetComponent<Camera>();
        this.background = base.transform.Find("Background");
        this.basePosition = base.transform.localPosition;
    }

    private void Update()
    {
        this.cam.fieldOfView = Mathf.Lerp(this.cam.fieldOfView, this.zoomFOV[this.zoomLevel], Time.deltaTime * this.zoomSpeed);
        if (this.shakeAmount > 0f)
        {
            // Decay scales with the amount once it is above 1, so big shakes fade faster: amount 4
            // with decay 4 loses 64 per second, amount 0.5 loses 4.
            this.shakeAmount = Mathf.Max(0f, this.shakeAmount - Time.deltaTime * this.shakeDecay * Mathf.Max(1f, this.shakeAmount));
            Vector2 offset = Random.insideUnitCircle * Mathf.Min(this.shakeAmount, this.maxShake);
            // On the frame the amount reaches zero the offset is zero, so the camera ends back at
            // its base position.
            base.transform.localPosition = this.basePosition + new Vector3(offset.x, 0f, offset.y);
        }
    }

    // zooms out for bigger ships
    public void AdjustCamera(int shipClass)
    {
        // Class 1 gives level 0 (40 degrees); classes past the table use its last entry.
        this.zoomLevel = Mathf.Clamp(shipClass - 1, 0, this.zoomFOV.Length - 1);
    }

    // shield: 0..1 of the shield left, softens the shake
    public void Shake(float intensity, float shield)
    {
        // A full shield halves the shake: intensity 2 with shield 1 gives 1.
        this.shakeAmount = Mathf.Max(this.shakeAmount, intensity * (1f - shield * 0.5f));
    }

    public void ShakeBig(float intensity)
    {
        this.shakeAmount = Mathf.Max(this.shakeAmount, intensity * 2f);
    }

    public void StopShake()
    {
        this.shakeAmount = 0f;
        base.transform.localPosition = this.basePosition;
    }

    public void AdjustBackgroundToResolution()
    {
        this.background.localScale = CameraControl.GetResolutionScale();
    }

    // backgrounds are made for 16:9, wider screens scale them up to stay covered
    public static Vector3 GetResolutionScale()
    {
        // A 21:9 screen gives about 2.33 / 1.78 = 1.31; narrower screens stay at 1.
        float scale = Mathf.Max(1f, (float)Screen.width / (float)Screen.height / (16f / 9f));
        return new Vector3(scale, scale, 1f);
    }
}
