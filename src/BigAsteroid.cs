using UnityEngine;

[System.Serializable]
public class BigAsteroid
{
    public int centerX;
    public int centerY;

    public BigAsteroidPart[] parts;

    /// <summary>
    /// 3×3 occupancy grid; cell [1,1] is the centre.
    /// </summary>
    private int[,] matrix = new int[3, 3];



    public BigAsteroid(int crdX, int crdY)
    {
        //Center of the asteroid field
        centerX = crdX;
        centerY = crdY;

        // 1–5 pieces (upper bound exclusive). That is always fewer than the 9 cells, so
        // GetPartCoords can always find a free one.
        int pieces = Random.Range(1, 6);
        parts = new BigAsteroidPart[pieces];

        //First part ALWAYS on the middle
        Coordenates crds = new Coordenates(0, 0);
        // The constructor values are overwritten; the centre cell is (1,1).
        crds.x = 1;
        crds.y = 1;
        parts[0] = new BigAsteroidPart(crds);

        matrix[1, 1] = 1;


        //Secondary pieces
        for (int i = 1; i < pieces; i++)
        {
            //Get a random square, but only on square that's empty on the matrix
            crds = GetPartCoords();

            parts[i] = new BigAsteroidPart(crds);
            matrix[crds.x, crds.y] = 1;
        }
    }


    private Coordenates GetPartCoords()
    {
        Coordenates crds = new Coordenates(0, 0);

        int rnd1 = 1;
        int rnd2 = 1;

        // Starts on the centre, which is always taken, so at least one roll happens. It retries
        // until it hits an empty cell.
        while (matrix[rnd1, rnd2] == 1)
        {
            rnd1 = Random.Range(0, 3);
            rnd2 = Random.Range(0, 3);
        }

        crds.x = rnd1;
        crds.y = rnd2;

        return crds;
    }
}
