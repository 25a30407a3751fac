/*
 * Holds one debris piece whose index is rolled from 0 to 10 on creation.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DebrisFieldObject
{
    public int index;

    public DebrisFieldObject()
    {
        index = UnityEngine.Random.Range(0, 11);
    }
}
