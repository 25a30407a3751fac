/*
 * Holds the current player character, read once on Start, as a serialized field.
 */
using UnityEngine;

public class PlayerCharInspector : MonoBehaviour
{
    public PlayerCharacter playerChar;
    
    void Start()
    {
        playerChar = PChar.Char;
    }
}
