/*
 * Wraps one Quest in a Unity asset creatable from the editor's Objects menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Objects/QuestDefinition")]
public class QuestDefinition : ScriptableObject
{
    public Quest quest;
}
