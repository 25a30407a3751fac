/*
 * Asset data for a laser beam: material, flash effect, color and width variation.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Objects/Laser Beam")]
public class LaserBeam : ScriptableObject
{
    public int id;
    public Material material;
    public GameObject flashFX;
    public Color beamColor = Color.white;
    public float beamWidthVariation = 0.3f;
}
