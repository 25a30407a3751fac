using UnityEngine;/*
	Attachable at planet sectors: it creates many stars as particles all around the player's ship.
	These are part of the background, doesn't block objects and always appear over everything else
*/
public class Starfield : MonoBehaviour
{
    // Number of particles in the "star field"
    public int maxStars = 1200;
    // Make adjustments to how the stars look in these variables:
    public float starSize = 0.7f;
    public float starDistance = 450;
    public int howDeep = 400; // The deeper the farther also the millions of stars move slower
    [TooltipAttribute("Used outside of the game, example: Cut-scenes")]
    public bool standalone;

    // Only Used in this Script
    ParticleSystem.Particle[] points;
    Transform Player;
    ParticleSystem ps;
    private float maxDistance;
    bool isNebula;            //stars aren't generated as deep on nebula sectors

    // Use this for initialization
    void Start()
    {
        if (!standalone)
        {
            // Game mode 1 disables the component, so Update never runs.
            if (GameData.data != null && GameData.data.gameMode == 1)
            {
                enabled = false;
                return;
            }
            else if (GameData.data != null && GameData.data.GetCurrentSector() != null && GameData.data.GetCurrentSector().type == SectorType.Nebula)
            {
                isNebula = true;
                // Example: the default 1200 stars drop to 400 on nebula sectors.
                maxStars /= 3;
            }
            Player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        else
        {
            Player = GameObject.FindGameObjectWithTag("Player").transform;
        }
        ps = GetComponent<ParticleSystem>();
        // Stars are replaced only beyond 550 by default, so stars freshly placed within 450 are
        // not recycled at once.
        maxDistance = starDistance + 100;
    }
    public void SetTarget(Transform target)
    {
        Player = target;
    }
    void Create_Stars()
    {//set particles' positions, rotation, color and size
        // Built lazily on the first Update, after Start may have reduced maxStars.
        points = new ParticleSystem.Particle[maxStars];
        CameraControl camControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraControl>();
        float myStarSize = starSize;
        // Outside standalone use, this needs a MainCamera with a CameraControl.
        if (!standalone && camControl.zoomLevel == 5) myStarSize += 0.2f;
        Color starColor = new Color(0.7f, 0.7f, 0.7f);

        for (int i = 0; i < maxStars; i += 1)
        {
            Vector2 sCircle = Random.insideUnitCircle * starDistance;
            // Even indices stay at y -2, odd ones sink 20 to howDeep-1 below. On nebula sectors
            // all stars stay at y -2.
            if( isNebula || i % 2 == 0){
                points[i].position = new Vector3(sCircle.x + Player.position.x, -2, sCircle.y + Player.position.z);
            }
            else{
                int deepVal = Random.Range(20, howDeep);
                points[i].position = new Vector3(sCircle.x + Player.position.x, -deepVal, sCircle.y + Player.position.z);
            }
            points[i].startColor = starColor;
            points[i].startSize = myStarSize;
        }
    }
    void Update()
    {
        if (points == null) Create_Stars();
        if (Player == null) return; // This shouldn't happen usually

        Vector2 sCircle = new Vector2();
        for (int i = 0; i < maxStars; i += 1)
        {// Place the stars closer to the player if they are too far away
            // The distance is measured in 3D, so a star's depth counts toward maxDistance.
            if ((points[i].position - Player.position).magnitude > maxDistance)
            {
                sCircle = Random.insideUnitCircle * starDistance;
                if (isNebula || i % 2 == 0)
                {
                    points[i].position = new Vector3(sCircle.x + Player.position.x, -2, sCircle.y + Player.position.z);
                }
                else{
                    int deepVal = Random.Range(20, howDeep);
                    points[i].position = new Vector3(sCircle.x + Player.position.x, -deepVal, sCircle.y + Player.position.z);
                }
            }
        }
        // Pushes the whole array to the particle system every frame.
        ps.SetParticles(points, points.Length);
    }
    public void RefreshStarSize(bool big)
    {//if any extra zoom out is performed, update star size once
        // Before the first Update no particles exist; Create_Stars will apply the size then.
        if (points == null)
        {
            return;
        }

        float myStarSize = starSize;
        if (big) myStarSize += 0.2f;

        for (int i = 0; i < maxStars; i += 1)
        {
            points[i].startSize = myStarSize;
        }
        ps.SetParticles(points, points.Length);
    }
}
