using UnityEngine;

[System.Serializable]
public class BackgroundAsteroid
{
    public int centerX;
    public int centerY;
    public int howDeep; //The 'y' position of the whole thing

    public BackgroundAsteroidPart[] parts;


    public BackgroundAsteroid(int crdX, int crdY, int width, int deep)
    {
        //Center of the asteroid field
        centerX = crdX;
        centerY = crdY;

        //y position of the asteroids
        howDeep = deep;

        //The parts will be deeper than the whole thing
        deep -= 100;

        //How many asteroids?
        int n = (int)Random.Range(width / 30f, width / 10f);
        parts = new BackgroundAsteroidPart[n];

        for (int i = 0; i < n; i++)
        {
            parts[i] = new BackgroundAsteroidPart(width, deep);
        }
    }
}
