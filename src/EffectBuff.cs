using UnityEngine;

//A visual effect with a strength 0..1 (ship damage: more effects show as the hull gets worse)
public class EffectBuff : MonoBehaviour
{
    [Tooltip("Shown one by one as the strength grows; may live outside this object")]
    public GameObject[] effects;

    public void Set(float strength)
    {
        for (int i = 0; i < effects.Length; i++)
        {
            // Effect i shows when strength exceeds i/Length: with 4 effects, 0.5 shows two and 0
            // shows none.
            effects[i].SetActive(strength > (float)i / effects.Length);
        }
    }

    public void End()
    {
        Set(0);
    }

    public void DestroyGOs()
    {
        for (int i = 0; i < effects.Length; i++)
        {
            Destroy(effects[i]);
        }
    }
}
