/*
 * Abstract managed entry that builds and refreshes a UI Transform for a list row. Setup refreshes
 * only when the subclass actually created a Transform. RefreshEntries finds the nearest MUIList
 * ancestor and refreshes each dynamic element with the entry whose id sits at the same index in
 * the list's customData.
 */
using System;
using UnityEngine;

[Serializable]
public abstract class ListEntryData : ManagedEntry
{
	protected abstract Transform CreateIfValid();
	public abstract void Refresh(Transform t);

	public Transform Setup()
	{
		Transform t = CreateIfValid();
		if (null != t)
		{
			Refresh(t);
		}
		return t;
	}

	public static void RefreshEntries(MUIElement element)
	{
		// The search starts at the parent, so the element itself is never tested.
		Transform t = element.transform.parent;
		MUIList muiList = null;
		while (null != t)
		{
			muiList = t.GetComponent(typeof(MUIList)) as MUIList;
			if (null != muiList)
			{
				break;
			}
			t = t.parent;
		}
		if (null == muiList)
		{
		    GeneratedPlugin.DebugLogError("didn't find parent");
		}
		else
		{
			RefreshEntries(muiList);
		}
	}

	public static void RefreshEntries(MUIList list)
	{
		// customData must be a ManagedEntryRef array matched index by index with the dynamic
		// elements.
		var entryRefs = (ManagedEntryRef[]) list.customData;
		if (entryRefs == null) {
		   GeneratedPlugin.DebugLogError("was expecting customData?");
		}
		else if (entryRefs.Length != list.GetDynamicLength())
		{
		   GeneratedPlugin.DebugLogError("mismatch between data entries and list entries");
		}
		else
		{
			for (int i = 0; i < list.GetDynamicLength(); ++i)
			{
				ManagedEntryRef entryRef = entryRefs [i];
				// Reads the ManagedEntry table, which holds every loaded entry, so the id must
				// have been indexed by JsonManager and belong to a ListEntryData.
				ListEntryData data = (ListEntryData)JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)][entryRef.id];
				MUIElement element = list.GetDynamicElement(i);
				data.Refresh(element.transform);
			}
		}
	}
}
