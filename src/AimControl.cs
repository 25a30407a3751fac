/*
 * Set turns the crosshair on or off. While it is on, each frame reads player 0's two aim axes and
 * moves the crosshair to a point a fixed distance from the screen centre, in the direction the
 * stick points.
 */
using UnityEngine;

// controller aiming: a crosshair on the canvas that the aim stick moves around the screen centre
public class AimControl : MonoBehaviour
{
    public Transform crosshair;
    public float distance = 250f;
    private bool active;
    private global::Rewired.Player player;

    private void Awake()
    {
        this.crosshair = base.transform.Find("Crosshair");
        this.player = global::Rewired.ReInput.players.GetPlayer(0);
    }

    private void Update()
    {
        if (!this.active)
        {
            return;
        }
        Vector2 aim = new Vector2(this.player.GetAxisRaw("Aim Horizontal"), this.player.GetAxisRaw("Aim Vertical"));
        // 0.04 is the squared length, so the stick must be pushed past 0.2. Below that the
        // crosshair stays where it last was.
        if (aim.sqrMagnitude > 0.04f)
        {
            this.crosshair.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) + (Vector3)(aim.normalized * this.distance);
        }
    }

    public void Set(bool active)
    {
        this.active = active;
        this.crosshair.gameObject.SetActive(active);
    }
}
