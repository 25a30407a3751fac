using UnityEngine;

[System.Serializable()]
public class Background
{
    public int imageIndex, imageSetIndex, proxImageIndex;
    /// <summary>
    /// Shared by every Background and incremented once per construction, so it counts backgrounds
    /// built, not this instance's set.
    /// </summary>
    public static int proxImageSetIndex = 0;
    public int imageRotate = 1, proxImageRotate = 1;
    public Quadrant quadrant;

    // Sun Colors
    public TColor sunColor;
    public float sunIntensity;

    public TColor bgColor;
    public int sunRotX, sunRotY;
    public float bgAngle;

    /// <summary>
    /// Shared across instances: the number of consecutive backgrounds that took image set 4.
    /// PitchBlack sectors also add to it.
    /// </summary>
    public static int qntBaseSectorsInARow = 0;
    private int totalImages;

    /// <summary>
    /// Needs GameData.data and GameManager.predefinitions to be set before any Background is built.
    /// </summary>
    public Background(int cX, int cY, SectorType sectorType)
    {
        quadrant = GameData.data.GetQuadrantBySectorCoords(cX, cY);
        Predefinitions pd = GameManager.predefinitions;
        
        bgAngle = Random.Range(0f, 359f);
        sunColor = new TColor();
        bgColor = new TColor();

        // Certain Sectors will have predefined images.
        if(cX == 25 && cY == 14) // Dysonian Rift
        {
            sunColor.r = 0.98f;
            sunColor.g = 0.98f;
            sunColor.b = 0.85f;
            sunColor.sunSize = 0.7f;
            bgColor.r = 0.8f;
            bgColor.g = 0.8f;
            bgColor.b = 0.8f;
            bgColor.a = 0.1f;

            sunRotX = 110;
            sunRotY = 80;

            // Integer Random.Range excludes the max, so this picks set 3, 4 or 5. bgImageSets must
            // hold at least six sets.
            imageSetIndex = Random.Range(3, 6);
        }
        else // Decide Image Set
        {
            // We inform the colorSys of the current main color, and this will create all the correct descending tones
            sunColor.NewColor(0.7f, 1f);            
            bgColor.NewColor(0.5f, 0.9f);

            // 50% of the time, this could be an image set for pitch black or other unique backgrounds
            if ((Random.Range(1, 101) <= 50 && qntBaseSectorsInARow < 2) || sectorType == SectorType.PitchBlack)
            {
                // Forced for PitchBlack. Otherwise set 4 is taken on a 50% roll only while fewer
                // than two backgrounds in a row used it.
                imageSetIndex = 4;
                qntBaseSectorsInARow++;
            }
            else
            {
                // Can still land on set 4, but the streak resets anyway.
                imageSetIndex = Random.Range(0, pd.bgImageSets.Length);
                qntBaseSectorsInARow = 0;
            }

            // Generate Sun Position and Color
            if (sectorType != SectorType.PitchBlack)
                GenerateSunRotationPosition(0);
        }

        // Assign image of proximity (will be the next)
        proxImageSetIndex++;
        totalImages = pd.bgImageSets[imageSetIndex].images.Length;
        imageIndex = Random.Range(0, totalImages);

        // Bg rotation, 50% chance
        if (Random.Range(0, 2) == 0)
            imageRotate = -1;
    }

    public void GenerateSunRotationPosition(int mode)
    {
        Vector3 sunRotation = Vector3.zero;
        if(mode == 0) // Automatic Rotation Generation
        {
            // 1..100 gives mode 1 at 50%, mode 2 at 25% and mode 3 at 25%.
            int rand = Random.Range(1, 101);
            if (rand <= 50)
                mode = 1;
            if (rand > 50 && rand <= 75)
                mode = 2;
            if (rand > 75)
                mode = 3;
        }

        // Medium size, front sun
        if(mode == 1) // Generate Facing Rotation and Colors
        {
            // Exclusive int max: x 240..299, y 0..358.
            sunRotation = new Vector3(Random.Range(240, 300), Random.Range(0, 359), 0);
            bgColor.a = Random.Range(0.04f, 0.15f);
            // Only x 261..279 shrinks the sun. Otherwise sunSize keeps whatever NewColor set.
            if (sunRotation.x > 260 && sunRotation.x < 280) // Close to facing
                sunColor.sunSize = 0.2f;
            sunIntensity = Random.Range(0f, 0.5f);
        }

        // Bigger size, back sun
        if (mode == 2)
        {
            bgColor.a = 0f;
            sunRotation = new Vector3(Random.Range(40, 75), Random.Range(0, 359), 0);
            sunIntensity = 0;
        }

        // Smaller, Front Sun
        if (mode == 3)
        {
            bgColor.a = Random.Range(0.02f, 0.1f);
            // x ranges -30..29, so a (0, 0) result is possible.
            sunRotation = new Vector3(Random.Range(-30, 30), Random.Range(0, 359), 0);
            sunIntensity = Random.Range(0f, 0.5f);
        }

        sunRotX = (int)sunRotation.x;
        sunRotY = (int)sunRotation.y;
    }

    public Vector3 GetSunRotationPosition()
    {
        // (0, 0) is read as "never generated", as for PitchBlack sectors. Regenerating also
        // rewrites bgColor.a and sunIntensity.
        if (sunRotX == 0 && sunRotY == 0)
            GenerateSunRotationPosition(0);

        return new Vector3(sunRotX, sunRotY, 0);
    }
}
