/*
 * Bit flags for dialog buttons; DialogOK and DialogCancel combine to 3.
 */
using System;

[Flags]
public enum MUIElementFlags
{
	DialogOK = 1,
	DialogCancel = 2
}
