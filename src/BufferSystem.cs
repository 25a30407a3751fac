using UnityEngine;

// This buffer system is meant for Flux Overload or similar non-abusable buffs when they need to be removed either via extremely high damage or via other buffers
public class BufferSystem
{
    float buffer;
    SpaceShip ss;

    public BufferSystem(SpaceShip ss, float currValue)
    {
        this.ss = ss;
        buffer = currValue;
    }

    public void Add(float amount)
    {
        // No upper limit on the buffer.
        buffer += amount;
    }

    public void Remove(float amount)
    {
        buffer -= amount;

        // Floored at 0, so removing more than is stored only empties the buffer.
        if (buffer < 0)
        {
            buffer = 0;
        }
    }

    // The Apply method checks whether the buffer is bigger than current consumption or not
    public float Apply(float consumeAmount)
    {
        // Buffer is empty. The consumption remains the same
        if (buffer <= 0)
        {
            // Returns the consumption left after absorbing. Example: buffer 30 and consume 50
            // return 20 and empty the buffer; consume 10 returns 0 and leaves 20.
            return consumeAmount;
        }
        // The consumption is fully absored by the buffer. Remove the absorbed amount and return 0
        else if (buffer >= consumeAmount)
        {
            buffer -= consumeAmount;
            return 0;
        }
        // Buffer doesn't fully absorb the consumption. Remove consumption from the buffer and pass the remaining to the consumption value
        else
        {
            consumeAmount -= buffer;
            buffer = 0;
            return consumeAmount;
        }
    }
}
