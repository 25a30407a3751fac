/*
 * Serializable galaxy settings whose population center is rolled from GameData.rand when the
 * object is constructed.
 */
using UnityEngine;

[System.Serializable]
public class Galaxy {

    public int size = 15;
    public GalaxyShape shape;
    public int popCenterX;
    public int popCenterY;

    public Galaxy() {
        popCenterX = GameData.rand.Next(0, 5);
        popCenterY = GameData.rand.Next(-1, 4);
    }

    /// <summary>
    /// Integer division of size by 3 is clamped to 6..10, so the default size 15 gives 5, which is
    /// raised to 6; passing false always gives 10.
    /// </summary>
    public int GetPopulationReach(bool fixedSize) {

        int cpReach = size / 3;

        cpReach = Mathf.Clamp(cpReach, 6, 10);

        if (!fixedSize) {
            cpReach = 10;
        }
        return cpReach;
    }

		
}
