/*
 * Adds nothing to BaseEffect; it is the serializable element type of Equipment.effects.
 */
using System;

[Serializable]
public class Effect : BaseEffect
{
}
