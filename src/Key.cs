// Rewired action ids of bindable actions, for GameManager.GetKeyBound
public enum Key
{
    /// <summary>
    /// The value is the Rewired action id, so it must stay explicit.
    /// </summary>
    Character = 8
}
