using UnityEngine;

[System.Serializable]
public class BackgroundDebrisField
{
    public int centerX;
    public int centerY;
    public int howDeep; //The 'y' position of the whole thing
    public int width;

    public BackgroundDebrisFieldPart[] parts;


    public BackgroundDebrisField(int crdX, int crdY, int width, int deep, TSector sector)
    {
        //Center of the debris field
        centerX = crdX;
        centerY = crdY;

        //y position of the debris
        howDeep = deep;
        this.width = width;

        //The parts will be deeper than the whole thing
        deep -= 100;

        //How many debris?
        int n = (int)Random.Range(width / 20f, width / 6f);
        parts = new BackgroundDebrisFieldPart[n];

        //Graveyard big debris odds
        int bigObjectsPercent = 2;

        if(sector.type == SectorType.ShipGraveyard)
        {
            // Ship graveyards get big pieces four times as often.
            bigObjectsPercent = 8;
        }


        for (int i = 0; i < n; i++)
        {
            parts[i] = new BackgroundDebrisFieldPart(width, deep, (Random.Range(1, 101) <= bigObjectsPercent));
        }
    }
}
