/*
 * Exposes the game's weapon list through a serialized field, filled once on Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameDataInspector : MonoBehaviour
{
    [SerializeField]
    public List<TWeapon> weaponList;

    void Start()
    {
        weaponList = GameData.data.weaponList;
    }
}
