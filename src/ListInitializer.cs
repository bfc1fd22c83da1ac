/*
 * Builds a list UI from JSON data once MasterObject reports it is initialized. Reflection reads
 * the entries array at listDataPath, and each entry resolves to ListEntryData whose Setup supplies
 * a transform for the MUIList. The entries that produced one become the list's custom data.
 * Re-enabling after setup refreshes the entries on the next LateUpdate.
 */
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using System;

using UnityEngine;

/// <summary>
/// List initializer.
/// </summary>
public class ListInitializer : MonoBehaviour
{
	/// <summary>
	/// The list data path.
	/// </summary>
	public string listDataPath = string.Empty;
	
	MUIList list;
	
	void Start ()
	{
		StartCoroutine(InitList());
	}
	
	protected virtual IEnumerator InitList()
	{
		while(!MasterObject.initialized) yield return 0;
		
		object data = JsonManager.JsonData[listDataPath];
		
		Type t = data.GetType();
		
		FieldInfo fi = t.GetField("entries");
		
		ManagedEntryRef[] entries = (ManagedEntryRef[])fi.GetValue(data);
		
		list = (MUIList)GetComponent(typeof(MUIList));
		
		if(list == null) GeneratedPlugin.DebugLogError("unable to find list?");
		
		List<ManagedEntryRef> usedEntries = new List<ManagedEntryRef>();
		
		foreach(ManagedEntryRef entry in entries)
		{
			ListEntryData d = (ListEntryData)JsonManager.ManagedEntriesDictionary[typeof(ManagedEntry)][entry.id];
			
			Transform tf = d.Setup();
			
			// Entries whose Setup returns null are left out of both lists, so the custom data
			// stays aligned with the added elements.
			if(tf != null) {
				list.AddListElement(tf.gameObject);
				usedEntries.Add(entry);
			}
		}
		
		list.SetCustomData(usedEntries.ToArray());
	}
	
	bool needToLateUpdate = false;
	
	public void OnEnable() {
		if(list!=null) {
			needToLateUpdate = true;
		}
	}
	
	public void LateUpdate() {
		if(needToLateUpdate) {
			ListEntryData.RefreshEntries(list);
			needToLateUpdate = false;
		}
	}
}
