/// <summary>
/// Handler given an element and its enabled state, returning a bool.
/// </summary>
public delegate bool MUIEnabledCallback( MUIElement element, bool enabled );
