/// <summary>
/// Handler given an element and an event, returning a bool result.
/// </summary>
public delegate bool MUICallback( MUIElement element, MUIEvent ev );
