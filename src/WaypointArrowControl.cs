/*
 * Draws one rotating, blinking UI arrow on a screen edge that points from the player toward a
 * waypoint transform. Setup picks which of six child graphics to use, tints it and aims it once.
 * After that, Update re-aims the arrow on a 0.05 s timer, pulses its alpha and scales it by
 * distance. It hides the arrow while the target is inside the ship's scanner range or, for
 * non-zero types, outside the loot scanner range.
 */
using UnityEngine;
using UnityEngine.UI;

public class WaypointArrowControl : MonoBehaviour
{
    public float blinkSpeed = 0.1f;

    private float alphaInc = 0.05f;

    private Transform player;

    private SpaceShip ss;

    private Transform waypoint;

    private GameObject pointerObj;

    private float count;

    private Color color;

    private Image arrowImage;

    [Tooltip("0 == Arrow, 1 == Item, 2 == Crystal, 3 == Relic, 4 == Ship, 5 == Escape Pod")]
    private int type;

    public bool blink
    {
        get
        {
            if (type != 1 && type != 2 && type != 5)
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Looks up the player by tag and caches its SpaceShip; Update needs the SpaceShip to read
    /// scanner power.
    /// </summary>
    private void Config()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
        ss = player.GetComponent<SpaceShip>();
    }

    public void Setup(Transform newWaypoint, Color newColor, int type = 0)
    {
        if (player == null)
        {
            Config();
        }
        HideObjects();
        // The child index is the type value, so the children must stay ordered to match the types,
        // and HideObjects expects at least six children.
        pointerObj = base.transform.GetChild(type).gameObject;
        arrowImage = pointerObj.GetComponent<Image>();
        pointerObj.SetActive(false);
        this.type = type;
        waypoint = newWaypoint;
        color = newColor;
        // Forcing full opacity makes every blink cycle start from opaque, whatever alpha the
        // caller passed.
        color.a = 1f;
        arrowImage.color = color;
        count = 0.05f;
        Vector3 dir = waypoint.position - player.position;
        SetPosition(dir);
    }

    private void HideObjects()
    {
        base.transform.GetChild(0).gameObject.SetActive(false);
        base.transform.GetChild(1).gameObject.SetActive(false);
        base.transform.GetChild(2).gameObject.SetActive(false);
        base.transform.GetChild(3).gameObject.SetActive(false);
        base.transform.GetChild(4).gameObject.SetActive(false);
        base.transform.GetChild(5).gameObject.SetActive(false);
    }

    private void SetPosition(Vector3 dir)
    {
        // Atan2(x, z) gives the heading on the XZ plane in radians, converted to degrees and
        // negated; for example dir (1, 0, 0) gives z = -90.
        float z = (0f - Mathf.Atan2(dir.x, dir.z)) * 57.29578f;
        base.transform.eulerAngles = new Vector3(0f, 0f, z);
    }

    private void Update()
    {
        if (waypoint == null)
        {
            base.gameObject.SetActive(false);
        }
        count -= Time.deltaTime;
        // Throttles the work to one pass per 0.05 s.
        if (!(count <= 0f) || !(player != null) || !(waypoint != null))
        {
            return;
        }
        Vector3 dir = waypoint.position - player.position;
        float magnitude = dir.magnitude;
        // A type 0 arrow needs only to lie beyond scanner power. Other types must also lie within
        // the loot scanner range, and type 4 passes true to that lookup.
        if (magnitude > ss.stats.scannerPower && (type == 0 || magnitude < PChar.LootScannerRange(type == 4)))
        {
            SetPosition(dir);
            if (blink)
            {
                // Alpha moves by alphaInc on each tick. It turns downward once above 1.1 and
                // upward once below 0.5, so it pulses between about 0.5 and 1.1.
                color.a += alphaInc;
                if (color.a > 1.1f)
                {
                    alphaInc = 0f - blinkSpeed;
                }
                if (color.a < 0.5f)
                {
                    alphaInc = blinkSpeed;
                }
                arrowImage.color = color;
            }
            // Lerp clamps t, so targets at 1000 or more units get scale 0.6. At 500 units t is
            // 0.5, giving 1.05, and at 0 units the scale is 1.5.
            float num = Mathf.Lerp(0.6f, 1.5f, (1000f - magnitude) / 1000f);
            pointerObj.transform.localScale = new Vector3(num, num, 1f);
            pointerObj.SetActive(true);
        }
        else
        {
            pointerObj.SetActive(false);
        }
        count = 0.05f;
    }
}
