/// <summary>
/// Click handler taking the clicked element; store entries pass PurchaseClickCallback as one.
/// </summary>
public delegate void MUIClickCallback( MUIElement element );
