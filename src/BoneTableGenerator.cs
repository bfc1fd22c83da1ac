/*
 * Builds a mirror table for a skeleton, where each entry pairs a bone's index in bindingPoseBones
 * with the index of its left/right counterpart, or with itself when none is found.
 * GenerateBoneTable walks the hierarchy depth first from the root and asks FindBestNameMatchBone
 * for each counterpart. That search tries a fixed IK foot pairing first, then a near-identical
 * name, then a Left/Right or L/R swap checked by MatchDifferentPattern. A lookup holding both
 * directions of every pair keeps a pair from being added twice and lets a child search under its
 * parent's counterpart.
 */
using System.Collections.Generic;
using System.Linq;
using AssemblyCSharp;
using UnityEngine;
using System;

public static class BoneTableGenerator
{
    public static BonePair[] GenerateBoneTable(Transform[] bindingPoseBones, Transform bindingPoseBoneRoot, FlipAxis mirrorAxis)
    {
        List<BonePair> bonePairList = new List<BonePair>();

        // Holds each found pair in both directions, so a bone present here already has its entry
        // in the table.
        Dictionary<Transform, Transform> bonePairLookup = new Dictionary<Transform, Transform>();
        Stack<Transform> bonesToAdd = new Stack<Transform>();

        // The stack is LIFO, so the last child of a bone is handled first. Example: a root with
        // children LeftArm then RightArm pops RightArm first, pairs it with its sibling LeftArm
        // and records (RightArm, LeftArm), so LeftBoneIndex does not mean the left side.
        bonesToAdd.Push(bindingPoseBoneRoot);

        while (bonesToAdd.Count != 0)
        {
            Transform currentBone = bonesToAdd.Pop();
            Transform currentBoneParent = currentBone.parent;

            // A bone already recorded as a counterpart is skipped together with its subtree. Its
            // children are reached only as counterparts of the other side's children.
            if (bonePairLookup.ContainsKey(currentBone))
                continue;

            if (currentBoneParent != null)
            {
                bool foundMatch = false;
                // find feet from LeftLeg -> RightLeg
                if (bonePairLookup.ContainsKey(currentBoneParent))
                {
                    Transform mirroredParent = bonePairLookup[currentBoneParent];

                    // The parent has a counterpart, so the match is searched among that
                    // counterpart's children; for example, LeftFoot under LeftLeg is looked up
                    // among RightLeg's children.
                    Transform[] children = new Transform[mirroredParent.childCount];
                    for (int i = 0; i < mirroredParent.childCount; i++)
                    {
                        children[i] = mirroredParent.GetChild(i);
                    }

                    Transform bestBone = FindBestNameMatchBone(currentBone, children, 2);

                    // A candidate that is already paired is refused, so no bone gets two partners.
                    // Array.IndexOf yields -1 for a bone not in bindingPoseBones.
                    if (bestBone != null && !bonePairLookup.ContainsKey(bestBone))
                    {
                        bonePairLookup.Add(currentBone, bestBone);
                        bonePairLookup.Add(bestBone, currentBone);

                        int currentBoneIndex = Array.IndexOf(bindingPoseBones, currentBone);
                        int bestBoneIndex = Array.IndexOf(bindingPoseBones, bestBone);

                        bonePairList.Add(new BonePair(currentBoneIndex, bestBoneIndex));
                        foundMatch = true;
                    }
                }
                else//find feet from LeftToe -> RightToe so foot pair doesn't get lost
                {
                    // The parent has no counterpart (it is self-paired or not yet visited), so the
                    // siblings are searched instead. This is how the first left/right pair under a
                    // shared parent is found.
                    Transform[] children = new Transform[currentBoneParent.childCount];
                    for (int i = 0; i < currentBoneParent.childCount; i++)
                    {
                        children[i] = currentBoneParent.GetChild(i);
                    }

                    Transform bestBone = FindBestNameMatchBone(currentBone, children, 2);

                    if (bestBone != null && !bonePairLookup.ContainsKey(bestBone))
                    {
                        bonePairLookup.Add(currentBone, bestBone);
                        bonePairLookup.Add(bestBone, currentBone);

                        int currentBoneIndex = Array.IndexOf(bindingPoseBones, currentBone);
                        int bestBoneIndex = Array.IndexOf(bindingPoseBones, bestBone);

                        bonePairList.Add(new BonePair(currentBoneIndex, bestBoneIndex));
                        foundMatch = true;
                    }
                }

                // With no usable counterpart, the bone maps to itself so it still has an entry.
                if (!foundMatch)
                {
                    int boneIndex = Array.IndexOf(bindingPoseBones, currentBone);
                    bonePairList.Add(new BonePair(boneIndex, boneIndex));
                }
            }
            else
            {
                // The root, or any bone without a parent, always maps to itself.
                int boneIndex = Array.IndexOf(bindingPoseBones, currentBone);
                bonePairList.Add(new BonePair(boneIndex, boneIndex));
            }

            // Children are pushed only for bones that were not skipped above.
            for (int i = 0; i < currentBone.childCount; i++)
            {
                Transform child = currentBone.GetChild(i);
                bonesToAdd.Push(child);
            }
        }

        return bonePairList.ToArray();
    }


    /// <summary>
    /// Returns the bone in boneArray, other than bone itself, that lies closest to boneLocation,
    /// using the parallel boneArrayLocations array. The distance must be strictly below
    /// maxDistance; the earliest index wins a tie, and null is returned when nothing qualifies.
    /// </summary>
    private static Transform FindNearestBone(Transform bone, Vector3 boneLocation, Transform[] boneArray, Vector3[] boneArrayLocations, float maxDistance)
    {
        float smallestDistance = float.MaxValue;
        int id = -1;
        for (int i = 0; i < boneArray.Length; i++)
        {
            if (bone == boneArray[i])
                continue;

            float distance = (boneLocation - boneArrayLocations[i]).magnitude;

            if (distance < maxDistance && distance < smallestDistance)
            {
                smallestDistance = distance;
                id = i;
            }
        }

        if (id != -1)
        {
            return boneArray[id];
        }
        else
            return null;
    }

    /// <summary>
    /// These are parallel arrays: entry i of PatternsA swaps with entry i of PatternsB. "Left"
    /// comes before "L", so the longer word is tried first.
    /// </summary>
    private static string[] PatternsA = new string[] { "Left", "L" };
    private static string[] PatternsB = new string[] { "Right", "R" };



    //Find the best match bone based on difference in the names
    private static Transform FindBestNameMatchBone(Transform bone, Transform[] boneArray, int maxDifference)
    {
        string OtherBoneName = string.Empty;
        // The two IK foot bone names are paired directly by exact, case-sensitive comparison
        // before any name scoring.
        if (bone.name == "SkaterIkFootRight")
            OtherBoneName = "SkaterIKFootLeft";
        if (bone.name == "SkaterIKFootLeft")
            OtherBoneName = "SkaterIkFootRight";


        if (OtherBoneName != string.Empty)
        {
            for (int i = 0; i < boneArray.Length; i++)
            {
                if (boneArray[i].name == OtherBoneName)
                {
                    GeneratedPlugin.DebugLog("FOUND IK BONE");
                    return boneArray[i];
                }
            }
        }

        int matchId = -1;
        int minDifference = int.MaxValue;

        // With maxDifference 2, only a score of 0 or 1 passes, and the strict comparison keeps the
        // first bone with the lowest score. Example: "Hand_L" against "Hand_R" scores 1 and
        // matches.
        for (int i = 0; i < boneArray.Length; i++)
        {
            if (bone == boneArray[i])
                continue;

            int difference = GetNumDifferentCharacters(bone.name, boneArray[i].name);


            if (difference < minDifference && difference < maxDifference)
            {
                minDifference = difference;
                matchId = i;
            }
        }

        if (matchId != -1)
            return boneArray[matchId];

        // This is the fallback when no near-identical name exists, and the first candidate that
        // differs only by a side word is returned. For example, "LeftArm" against "RightArm"
        // scores 8 above, which is too high, but matches here.
        for (int i = 0; i < boneArray.Length; i++)
        {
            if (bone == boneArray[i])
                continue;

            if (MatchDifferentPattern(bone.name, boneArray[i].name, PatternsA, PatternsB))
            {
                return boneArray[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns true when A and B differ only by one side word swapped for its counterpart, in
    /// either direction, ignoring case. Only the first occurrence of each pattern in A is tried,
    /// and B's prefix and suffix are cut at A's offset.
    /// </summary>
    private static bool MatchDifferentPattern(string A, string B, string[] patternsA, string[] patternsB)
    {
        for (int i = 0; i < patternsA.Length; i++)
        {
            //find the index of the A pattern in A
            int indexA = A.IndexOf(patternsA[i], StringComparison.OrdinalIgnoreCase);
            //check to see if we found the pattern, and if we did that the B pattern exists in B
            if (indexA != -1)
            {
                int indexBToSearch;
                int indexB = -1;
                // B is searched from A's offset onward. If that offset is past the end of B,
                // indexB stays -1.
                if (indexA < B.Length)
                {
                    indexBToSearch = indexA;
                    //check to make sure our index is in the B string

                    indexB = B.IndexOf(patternsB[i], indexBToSearch, StringComparison.OrdinalIgnoreCase);
                }

                // Example: for "Leg_L" against "Leg_R", "L" is found in A at 0 and "R" in B at 4.
                // The prefixes are both empty, but the suffixes "eg_L" and "eg_R" differ, so this
                // test fails; such names are instead caught by the score test.
                if (indexB != -1)
                {
                    //check to see if the rest are the same and the pattern is surronded by good characters
                    var beforeStringA = A.Substring(0, indexA);
                    // Since indexB is at least indexA, cutting B at indexA stays inside B.
                    // Example: for "LeftHand" against "RightHand", indexA is 0, both prefixes are
                    // empty and both suffixes are "Hand", so the result is true.
                    var beforeStringB = B.Substring(0, indexA);

                    if (string.Compare(beforeStringA, beforeStringB, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        int postIndexA = indexA + patternsA[i].Length;
                        // B's suffix starts at indexA plus the length of B's pattern, so it lines
                        // up only when B's pattern also starts at indexA.
                        int postIndexB = indexA + patternsB[i].Length;

                        string postStringA = A.Substring(postIndexA, A.Length - postIndexA);
                        string postStringB = B.Substring(postIndexB, B.Length - postIndexB);

                        if (string.Compare(postStringA, postStringB, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                            //alright Left and Right are the  only difference
                        }
                    }
                }
            }
        }

        //B could be the left one
        for (int i = 0; i < patternsA.Length; i++)
        {
            //find the index of the A pattern in A
            int indexA = A.IndexOf(patternsB[i], StringComparison.OrdinalIgnoreCase);
            //check to see if we found the pattern, and if we did that the B pattern exists in B
            if (indexA != -1)
            {
                // This repeats the test with the sides swapped, for when A holds the right-hand
                // word and B the left.
                int indexBToSearch;
                int indexB = -1;
                if (indexA < B.Length)
                {
                    indexBToSearch = indexA;
                    //check to make sure our index is in the B string

                    indexB = B.IndexOf(patternsA[i], indexBToSearch, StringComparison.OrdinalIgnoreCase);
                }

                if (indexB != -1)
                {
                    //check to see if the rest are the same and the pattern is surronded by good characters
                    var beforeStringA = A.Substring(0, indexA);
                    var beforeStringB = B.Substring(0, indexA);

                    if (string.Compare(beforeStringA, beforeStringB, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        int postIndexA = indexA + patternsB[i].Length;
                        int postIndexB = indexA + patternsA[i].Length;

                        string postStringA = A.Substring(postIndexA, A.Length - postIndexA);
                        string postStringB = B.Substring(postIndexB, B.Length - postIndexB);

                        if (string.Compare(postStringA, postStringB, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            return true;
                            //alright Left and Right are the  only difference
                        }
                    }
                }
            }
        }
        return false;
    }



    //Get the number of different characters
    private static int GetNumDifferentCharacters(string A, string B)
    {
        // The score is the length difference plus the case-insensitive mismatches at each position
        // within the shorter length, so an insertion shifts and counts everything after it.
        // Example: "Arm" against "Arms" scores 1, while "xArm" against "Arm" scores 4.
        int length = 0;
        int leftOver = 0;
        if (A.Length > B.Length)
        {
            length = B.Length;
            leftOver = A.Length - length;
        }
        else
        {
            length = A.Length;
            leftOver = B.Length - length;
        }

        int difference = leftOver;
        //save the lower case strings so we don't have to get them everytime we do a comparison
        string lowerA = A.ToLowerInvariant();
        string lowerB = B.ToLowerInvariant();

        for (int i = 0; i < length; i++)
        {
            if (lowerA[i] != lowerB[i])
            {
                difference++;
            }
        }

        return difference;
    }
}
