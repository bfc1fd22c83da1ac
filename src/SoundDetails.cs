/*
 * Holds a sound category with its priority, its cap on simultaneous sounds and a running count
 * that starts at zero.
 */
using UnityEngine;

public class SoundDetails
{
    public int curSounds;
    public int priority = 80;
    public SoundCategories category = SoundCategories.Default;
    public int maxSounds = 4;

    public SoundDetails(SoundCategories cat, int p, int max)
    {
        category = cat;
        priority = p;
        maxSounds = max;
    }
}
