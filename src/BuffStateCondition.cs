//When a BuffAutoActivator keeps its PassiveBuff active
public enum BuffStateCondition
{
	Always,
	NearDebrisOrAsteroidField
}
