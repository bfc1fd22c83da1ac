/// <summary>
/// Eight button states in plain and On forms; NumButtonModes equals 8, the count of the states
/// before it.
/// </summary>
public enum MUIButtonMode
{
	Normal,
	Hover,
	Active,
	Disabled,
	OnNormal,
	OnHover,
	OnActive,
	OnDisabled,
	NumButtonModes
}
