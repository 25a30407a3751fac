/*
 * Point light for an explosion. It brightens for the first 0.2 seconds, holds, fades after 0.6
 * seconds, and destroys its object after lifetime.
 */
using UnityEngine;

public class ExplodingLight : MonoBehaviour
{
    public Light lightObj;
    public float lifetime = 2;
    public float power = 1;
    private float timeCount = 0;

    public void Setup(float newPower)
    {
        power = newPower;
        timeCount = 0;
        if (lightObj != null)
        {
            // Range grows with power. For example, power 2 gives 15 + 20 = 35.
            lightObj.range = (15 + (power * 10));
            lightObj.intensity = 0f;
        }
    }

    void Update()
    {
        if (lightObj != null)
        {
            // At 5 × power per second over 0.2 seconds, intensity peaks near power. After 0.6
            // seconds it drops by 2 × power per second, reaching zero about 0.5 seconds later.
            if (timeCount < 0.2f) //Growing
            {
                //Light
                lightObj.intensity += power * Time.deltaTime * 5f;
            }
            if (timeCount > 0.6f) //Shrinks
            {
                //Light
                lightObj.intensity -= power * Time.deltaTime * 2f;
            }
        }
        timeCount += Time.deltaTime;


        // Destruction depends only on elapsed time, whether or not lightObj is set.
        if (timeCount >= lifetime)
        {
            Destroy(gameObject);
        }
    }
}
