/*
 * Keeps a marker image over the player's current target on screen and switches its color between
 * red and white every blinkTime seconds. It runs in LateUpdate, so the screen position uses the
 * target's position after this frame's Update calls; the image is disabled while there is no
 * target.
 */
using UnityEngine;
using UnityEngine.UI;

public class targetUI : MonoBehaviour
{
    public float blinkTime = 0.1f;

    private Image targetImage;

    private float timerImage;

    private Text targetName;

    private Transform tf;

    private float count;

    private PlayerControl pc;

    private int typeColor = 1;

    private void Start()
    {
        targetImage = GetComponent<Image>();
        pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
        tf = base.transform;
    }

    private void LateUpdate()
    {
        timerImage -= Time.deltaTime;
        if (timerImage <= 0f)
        {
            if (typeColor == 1)
            {
                targetImage.color = Color.red;
            }
            if (typeColor == -1)
            {
                targetImage.color = Color.white;
            }
            // Flipping the sign makes the next tick take the other color branch.
            typeColor *= -1;
            timerImage = blinkTime;
        }
        if (pc.target != null)
        {
            tf.position = Camera.main.WorldToScreenPoint(pc.target.position);
            targetImage.enabled = true;
        }
        else
        {
            targetImage.enabled = false;
        }
    }
}
