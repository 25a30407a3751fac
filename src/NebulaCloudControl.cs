/*
 * Builds a nebula cloud's visuals from its saved parts. Each part instantiates the prefab for its
 * type under this object, lies flat at the part's x and y through a 90-degree x rotation, and is
 * scaled by 500 per size unit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NebulaCloudControl : MonoBehaviour
{
    public GameObject[] nebulaCloudPart;
    public Color baseColor;

    public void SpawnCloudParts(NebulaCloud nebulaCloud)
    {
        float heightY;
        var resultColor = ColorSys.GetColorWithHueChange(baseColor, nebulaCloud.colorHue);
        //PART GENERATION
        for (int i = 0; i < nebulaCloud.parts.Count; i++)
        {
            var part = nebulaCloud.parts[i];
            GameObject partGO;
            partGO = Instantiate(nebulaCloudPart[part.type], transform);
            heightY = -500;
            // Type 1 parts sit 50 lower and take the base color shifted by the cloud's hue; other
            // types keep their prefab color.
            if (part.type == 1)
            {
                heightY = -550;
                partGO.GetComponent<MeshRenderer>().material.SetColor("_Color", resultColor);
            }
            partGO.transform.localPosition = new Vector3(part.x, heightY, part.y);
            partGO.transform.localEulerAngles = new Vector3(90f, part.yRotation, 0f);
            partGO.transform.localScale = new Vector3(part.sizeX * 500f, part.sizeY * 500f, 1f);
        }

    }
}
