/*
 * Draws a smoothed frames-per-second readout in the top-right corner through OnGUI. It tracks min
 * and max values, which show as dashes while standBy is true.
 */
using UnityEngine;

public class FPS_Counter : MonoBehaviour
{
    private float deltaTime;
    private float fpsMIN = 1000;
    private float fpsMAX;
    private bool standBy = true;
    private Rect rect;
    private GUIStyle style;

    void Start()
    {
        // The label width is read once here, so it does not follow later screen-size changes.
        int w = Screen.width, h = Screen.height;
        rect = new Rect(0, 0, w, 20);
        style = new GUIStyle();
        style.alignment = TextAnchor.UpperRight;
        style.fontSize = 14;
        style.normal.textColor = new Color(0.5f, 0.5f, 0.0f, 1.0f);
    }

    void Update()
    {
        // Moves the average 10% toward each new frame time. This smooths the value while still
        // following changes.
        deltaTime += (Time.deltaTime - deltaTime) * 0.1f;
    }

    public void Reset(bool newStandBy)
    {
        fpsMAX = 1f;
        fpsMIN = 1000;
        standBy = newStandBy;
    }

    void OnGUI()
    {
        // Nothing is drawn while the game is paused.
        if (Time.timeScale == 0f) return;

        float fps = 1.0f / deltaTime;

        // deltaTime starts at 0, so the first reading is infinite. Any reading this large resets
        // min and max and draws nothing for that frame.
        if (fps > 10000)
        {
            fpsMAX = 1f;
            fpsMIN = 1000;
            return;
        }

        if (fps > fpsMAX) fpsMAX = fps;
        if (fps < fpsMIN) fpsMIN = fps;


        string text;
        if(standBy) text = string.Format("{0:0.} fps (Min: {1}, Max: {2})", fps, "-", "-");
        else text = string.Format("{0:0.} fps (Min: {1:0.}, Max: {2:0.})", fps, fpsMIN, fpsMAX);

        GUI.Label(rect, text, style);
    }
}
