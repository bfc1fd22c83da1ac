/*
 * Base for UI components: Initialize runs the virtual Init once, from Awake or an earlier explicit
 * call, and Show and Hide both route into the virtual Toggled.
 */
using UnityEngine;

public class UIBase : MonoBehaviour
{
    protected bool isInitialized;

    void Awake()
    {
        Initialize();
    }

    public void Initialize()
    {
        if (isInitialized)
            return;
        Init();
        isInitialized = true;
    }

    public virtual void Init()
    {
    }

    public virtual void Toggled(bool on)
    {
    }

    public bool IsActive()
    {
        return isInitialized;
    }

    public void Show()
    {
        Toggle(true);
    }

    public void Hide()
    {
        Toggle(false);
    }

    public void Toggle(bool on)
    {
        Toggled(on);
    }
}
