/*
 * Makes a button spawn a popup screen. Start checks that a screen prefab is set and a MUIButton is
 * present, and only then registers the click callback. Each click pulls an instance from the pool
 * at the prefab's own position and rotation and enables it recursively.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Spawn Popup Screen Button")]
public class SpawnPopupScreenButton : MonoBehaviour
{
    public Transform screenToSpawn;
    private MUIButton button;
    public void Start()
    {
        if (screenToSpawn == null)
        {
            GeneratedPlugin.DebugLogError("Screen change button " + name + " has no next screen!");
            return;
        }
        
        button = GetComponent<MUIButton>();
        if (button == null)
        {
            GeneratedPlugin.DebugLogError("Null ref: this script is not attached to a button??");
            return;
        }
        
        button.AddClickCallback(ClickCallback);
    }
    
    protected virtual void ClickCallback(MUIElement element)
    {
        Transform instance = Pool.Instantiate(screenToSpawn, screenToSpawn.position, screenToSpawn.rotation);
        MUIScreen screen = instance.GetComponent<MUIScreen>();
        screen.SetEnabledRecursively(true);
    }
}
