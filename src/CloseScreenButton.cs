/*
 * Turns a button into a close control. When clicked, it finds the screen above the button,
 * disables it recursively and returns it to the pool, destroying it outright when the pool does
 * not take it.
 */
using UnityEngine;

[AddComponentMenu("Frontend/Close Screen Button")]
public class CloseScreenButton : MonoBehaviour
{
    private MUIButton button;
    public void Start()
    {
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
        MUIScreen screen = button.GetScreenParent();
        if (screen != null)
        {
            screen.SetEnabledRecursively(false);
            if (!Pool.Destroy(screen.gameObject))
            {
                Destroy(screen.gameObject);
            }
        }
    }
}
