using UnityEngine;

public class BattleDemoCameraControl : MonoBehaviour 
{
    public float cameraSmooth = 0.5f;
    public float minDistance = 20f;
    public float maxDistance = 160f;
    public float divValue = 300f;

    //Following vars are used for calculations:
    Transform shipsTrans;
    Vector3 vel = Vector3.zero;
    float minX;
    float maxX;
    float minZ;
    float maxZ;


    void Start()
    {
        shipsTrans = GameObject.FindGameObjectWithTag("TempObjects").transform.Find("Spaceships");
    }


    //Update is performed here because the player follow the enemy AI... if it is in the update, theren is some weird delay.
    void FixedUpdate()
    {
        transform.position = Vector3.SmoothDamp(transform.position, GetShipsAvgPosition(), ref vel, cameraSmooth);
    }

    //This functions obatins the average of the ships position and adds some vertical offset
    Vector3 GetShipsAvgPosition()
    {
        int n = shipsTrans.childCount;

        // With no ships, the camera heads to the origin.
        if(n == 0)
        {
            return Vector3.zero;
        }


        float mult = 0f;
        float scale = 0f;
        minX = 1000;
        minZ = 1000;
        maxX = -1000;
        maxZ = -1000;

        Vector3 acum = Vector3.zero;
        Vector3 resPos = Vector3.zero;

        for (int i = 0; i < n; i++)
        {
            resPos = shipsTrans.GetChild(i).localPosition;
            scale = shipsTrans.GetChild(i).localScale.x;

            // Weighted by localScale.x, so larger ships pull the centre toward them.
            acum += resPos * scale;
            mult += scale;

			if (resPos.x < minX) {minX = resPos.x;}
			if (resPos.x > maxX) {maxX = resPos.x;}
			if (resPos.z < minZ) {minZ = resPos.z;}
			if (resPos.z > maxZ) {maxZ = resPos.z;}		
        }

		float width = maxX - minX;

		// Depth spread counts 1.3×, and the larger extent drives the height.
		if (((maxZ - minZ)* 1.3f) > width)
		{
			width = (maxZ - minZ)* 1.3f;
		}

        acum /= mult;

		// Lerp clamps t to 0–1, so height stays between minDistance and maxDistance. With the
		// defaults, width 150 → t 0.5 → 90.
		acum.y = Mathf.Lerp(minDistance, maxDistance, width/divValue);

        return acum;
    }
}
