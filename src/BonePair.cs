/*
 * Pairs two indices into a bone array, a bone and its mirror, which are equal when the bone is
 * unpaired.
 */
using UnityEngine;

public struct BonePair
{
    public int LeftBoneIndex;
    public int RightBoneIndex;
    public BonePair(int leftBoneIndex, int rightBoneIndex)
    {
            LeftBoneIndex = leftBoneIndex;
            RightBoneIndex = rightBoneIndex;
    }
}
