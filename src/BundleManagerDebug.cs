/*
 * Draws a draggable IMGUI window that shows the BundleManager's state. Start finds the manager,
 * and OnGUI draws the window only once it is found. WindowFunc lists level bundles and then all
 * bundles, one row each, with total progress, caching status and cache space. Row buttons unload a
 * bundle directly rather than through BundleManager.UnloadBundle, so its required flag stays as it
 * was.
 */
using System;
using UnityEngine;

public class BundleManagerDebug : MonoBehaviour {
    public BundleManager bm;

    public Rect windowRect = new Rect(20,20,200,400);

    public Vector2 scrollPos = new Vector2(0,0);

    /// <summary>
    /// The status shows a percentage while loading, "done" once loaded, and "---" otherwise; an "l"
    /// after the version marks a level that comes from the player.
    /// </summary>
    public void DoBundleLine(BundleDescription bd) {
        GUILayout.BeginHorizontal();

        if (bd.loading) {
            GUILayout.Label(bd.LoadProgress.ToString("0.0%"));
        } else if (bd.loadedBundle != null) {
            GUILayout.Label("done");
        } else {
            GUILayout.Label("---");
        }

        GUILayout.FlexibleSpace();

        GUILayout.Label(bd.name+" ("+bd.version+")"+(bd.levelFromPlayer?"l" : ""));
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        if (bd.loadedBundle != null) {
            // Unload(false) keeps objects already created from the bundle, while the Unload(true)
            // button below destroys them as well.
            if (GUILayout.Button("Unload: false")) {
                bd.loadedBundle.Unload(false);
                bd.loadedBundle = null;
            }
            GUILayout.FlexibleSpace();
            if (GUILayout.Button("Unload: true")) {
                bd.loadedBundle.Unload(true);
                bd.loadedBundle = null;
            }
        }

        GUILayout.EndHorizontal();
    }

    public void WindowFunc(int id) {
        scrollPos = GUILayout.BeginScrollView(scrollPos);
        
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("GC")) {
            System.GC.Collect();
        }
        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.Label(bm.GetLoadProgress().ToString("0.0%"));
        GUILayout.FlexibleSpace();
        GUILayout.Label("Total Load Progress");
        GUILayout.EndHorizontal();
        
        GUILayout.Label("LEVELS");
        foreach(BundleDescription bd in bm.dir.LevelBundles()) {
            DoBundleLine(bd);
        }

        GUILayout.Label("ASSETS");
        foreach(BundleDescription bd in bm.dir.AllBundles()) {
            DoBundleLine(bd);
        }
        
        GUILayout.EndScrollView();
        
        GUILayout.BeginHorizontal();
        GUILayout.Label("Caching is " + (Caching.enabled ? "enabled" : "disabled"));
        GUILayout.FlexibleSpace();
        GUILayout.Label("Authorization " + (bm.authorizationFailed ? "failed" : "succeeded"));
        GUILayout.EndHorizontal();
        
        GUILayout.Label("Cache used: " + Caching.spaceOccupied + " / " + Caching.spaceFree + " available");
        
        GUI.DragWindow();
    }

    // Use this for initialization
    public void Start () {
        bm = (BundleManager)Util.FindExpensivelyObjectOfType(typeof(BundleManager));
    }
    
    public void OnGUI () {
        if (bm == null) return;
        // Storing the returned rect keeps the window where the user dragged it.
        windowRect = GUI.Window(1,windowRect, WindowFunc, "Bundle Manager");
    }
}
