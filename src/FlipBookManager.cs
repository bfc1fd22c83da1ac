/*
 * Shows one child FlipBook per bike event. The event kind's numeric value indexes the name-sorted
 * books, and Finished takes the last one. Books are gathered, reset and hidden on first use.
 */
using UnityEngine;
using System;

public class FlipBookManager : MonoBehaviour
{
    private FlipBook[] flipBooks;
	private int currentIdx = -1;
	// Use this for initialization
	void Initialize () 
	{
        if (flipBooks != null)
        {
            return;
        }

        flipBooks = GetComponentsInChildren<FlipBook>();
        // Sort it alphabetically.
        Array.Sort(flipBooks,
                   delegate(FlipBook fb1, FlipBook fb2) { return fb1.name.CompareTo(fb2.name); });

        foreach (FlipBook fb in flipBooks)
        {
            fb.Reset();
            Util.SetActiveRecursivelyWithoutLeakingMemory(fb.gameObject, false);
        }
    }

	internal void ChangeFlipBook(BikeEvent next)
	{
        Initialize();

		int index = (int)next.kind;
		if (next.kind == BikeEvent.Kind.Finished)
		{
			index = flipBooks.Length - 1;
		}

		// Repeating the current kind does nothing, so its animation keeps playing instead of
		// restarting.
		if (currentIdx != -1 && currentIdx == index)
			return;

		// A kind with no matching book leaves the current one shown.
		if (index >= flipBooks.Length)
			return;

		if (currentIdx != -1)
			Util.SetActiveRecursivelyWithoutLeakingMemory(flipBooks[currentIdx].gameObject, false);
		Util.SetActiveRecursivelyWithoutLeakingMemory(flipBooks[index].gameObject, true);
		flipBooks[index].Reset();
		currentIdx = index;
	}
}
