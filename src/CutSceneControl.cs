/*
 * Flies a ship through a scripted cut scene. After launchDelay seconds the ship's Rigidbody is
 * pushed forward every frame at shipVelocity. Meanwhile the ship steers toward the current
 * waypoint, taking the children of wayPointsGO in order and moving on to the next one within 10
 * units. Given waypoints start engine trails, boost speed or enable linked objects, and running
 * out of waypoints loads the next scene or brings the ship to rest. The model child leans into
 * turns, and an optional timer loads the scene on its own after a fade.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CutSceneControl : MonoBehaviour
{
    public Transform mainShip;
    public Transform wayPointsGO;
    public float breakValueWhenStopped = 1f;
    public bool loadSceneAtTheEnd = true;
    public bool stopAtTheEnd;
    public float loadSceneTime = -1f;
    public Transform backgroundImg;
    public string SceneToLoad = "Scene_1";
    public int musicIndex = -1;
    public float shipVelocity = 50f;
    public float launchDelay = 35f;
    public float shipTurnSpeed = 50f;
    public float maxLeanValue = 60f;
    public float leanStabilizerValue = 50f;
    public bool adjustBGScale;
    public ObjEnabler[] objEnabler;
    private Transform waypoint;
    private Quaternion targetRotation;
    private Transform shipModelGO;
    private bool moving;
    private int wayPointIndex;
    private float lastYRotation;
    private float leanValue;
    public int startEngineWaypoint = 4;
    public int boostAwayWaypoint = 5;

    private void Start()
    {
        this.shipModelGO = this.mainShip.GetChild(0);
        this.shipModelGO.Find("Thrusters").Find("Thruster").GetComponent<AudioSource>().volume = PlayerPrefs.GetFloat("sfxVolume", 1f);
        if (this.musicIndex != -1)
        {
            Music.PlayCutSceneMusic(this.musicIndex);
        }
        // Steering toward the first waypoint starts at once through GetWayPoint, but forward
        // motion waits for LaunchShip.
        base.Invoke("LaunchShip", this.launchDelay);
        this.GetWayPoint();
        if (this.adjustBGScale && this.backgroundImg != null)
        {
            this.backgroundImg.localScale = CameraControl.GetResolutionScale();
        }
        // A value of -1 means no timer; the fade is scheduled 1.5 seconds ahead of the load to
        // match its 1.5 second duration.
        if (this.loadSceneTime != -1f)
        {
            base.Invoke("LoadScene", this.loadSceneTime);
            base.Invoke("FadeOut", this.loadSceneTime - 1.5f);
        }
    }

    public void LaunchShip()
    {
        this.moving = true;
    }

    public void FadeOut()
    {
        InterfaceFade.inst.FadeOut(1.5f);
    }

    private void Update()
    {
        if (this.moving)
        {
            // Velocity is reassigned every frame rather than accelerated, so it follows each turn
            // immediately; once StopMoving clears moving, drag can slow the body.
            this.mainShip.GetComponent<Rigidbody>().velocity = this.mainShip.forward * this.shipVelocity;
        }
        if (this.waypoint != null)
        {
            this.targetRotation = Quaternion.LookRotation(this.waypoint.position - this.mainShip.position);
            // RotateTowards limits each step to shipTurnSpeed times the frame time, so the speed
            // is in degrees per second.
            this.mainShip.rotation = Quaternion.RotateTowards(this.mainShip.rotation, this.targetRotation, Time.deltaTime * this.shipTurnSpeed);
            if (Vector3.Distance(this.waypoint.position, this.mainShip.position) < 10f)
            {
                this.GetWayPoint();
            }
        }
        this.SetSideTurning();
    }

    /// <summary>
    /// Turns yaw change into a banking roll on the model child. Only changes within ±10 degrees
    /// count, which ignores the jump when eulerAngles.y wraps between 359 and 0. Example: yaw going
    /// from 30 to 29.5 in a 0.02 s frame adds 0.02 × 200 × 0.5 = 2 degrees of lean, capped at
    /// ±maxLeanValue. The lean then moves back toward zero by leanStabilizerValue per second and is
    /// written as the model's z angle.
    /// </summary>
    private void SetSideTurning()
    {
        if (this.mainShip.eulerAngles.y != this.lastYRotation)
        {
            float num = this.lastYRotation - this.mainShip.eulerAngles.y;
            if (num < 10f && num > -10f)
            {
                if (num > 1f)
                {
                    num = 1f;
                }
                if (num < -1f)
                {
                    num = -1f;
                }
                this.leanValue += Time.deltaTime * 200f * (this.lastYRotation - this.mainShip.eulerAngles.y);
            }
            if (this.leanValue > this.maxLeanValue)
            {
                this.leanValue = this.maxLeanValue;
            }
            if (this.leanValue < -this.maxLeanValue)
            {
                this.leanValue = -this.maxLeanValue;
            }
        }
        this.lastYRotation = this.mainShip.eulerAngles.y;
        if (this.leanValue > 0f)
        {
            this.leanValue -= Time.deltaTime * this.leanStabilizerValue;
            Vector3 eulerAngles = this.shipModelGO.eulerAngles;
            eulerAngles.z = this.leanValue;
            this.shipModelGO.eulerAngles = eulerAngles;
        }
        if (this.leanValue < 0f)
        {
            this.leanValue += Time.deltaTime * this.leanStabilizerValue;
            Vector3 eulerAngles2 = this.shipModelGO.eulerAngles;
            eulerAngles2.z = this.leanValue;
            this.shipModelGO.eulerAngles = eulerAngles2;
        }
    }

    private void GetWayPoint()
    {
        // Enables objects tied to the waypoint just reached, before the next waypoint is taken. On
        // the first call from Start the waypoint is still null, so entries with no waypoint set
        // are enabled right away.
        if (this.objEnabler != null)
        {
            for (int i = 0; i < this.objEnabler.Length; i++)
            {
                if (this.waypoint == this.objEnabler[i].waypoint && this.objEnabler[i].obj != null)
                {
                    this.objEnabler[i].obj.SetActive(true);
                }
            }
        }
        // Past the last child the waypoint becomes null, which stops steering in Update; if both
        // flags are set, both end actions run.
        if (this.wayPointIndex >= this.wayPointsGO.childCount)
        {
            this.waypoint = null;
            if (this.loadSceneAtTheEnd)
            {
                this.LoadScene();
            }
            if (this.stopAtTheEnd)
            {
                this.StopMoving();
            }
            return;
        }
        this.waypoint = this.wayPointsGO.GetChild(this.wayPointIndex);
        // Both trigger indexes are zero-based child positions, and they fire when that waypoint
        // becomes the target, not when it is reached.
        if (this.wayPointIndex == this.startEngineWaypoint)
        {
            this.StartEngines();
        }
        if (this.wayPointIndex == this.boostAwayWaypoint)
        {
            this.Boost();
        }
        this.wayPointIndex++;
    }

    private void StopMoving()
    {
        this.moving = false;
        this.mainShip.GetComponent<Rigidbody>().drag = this.breakValueWhenStopped;
    }

    private void Boost()
    {
        // Fixed at 100 whatever shipVelocity was set to in the inspector.
        this.shipVelocity = 100f;
        this.mainShip.Find("LightFlash").gameObject.SetActive(true);
    }

    private void StartEngines()
    {
        for (int i = 0; i < this.shipModelGO.Find("Thrusters").childCount; i++)
        {
            this.shipModelGO.Find("Thrusters").GetChild(i).GetChild(0).GetComponent<TrailRenderer>().enabled = true;
        }
    }

    public void LoadScene()
    {
        // An empty SceneToLoad makes every load request return here, including the timed one and
        // the end-of-path one.
        if (this.SceneToLoad == string.Empty)
        {
            return;
        }
        GameManager.timeToSaveGame = 60f;
        SceneManager.LoadScene(this.SceneToLoad);
    }
}
