/// <summary>
/// Three anchor options, None, HUD_HealthBar and HUD_ShieldBar, numbered 0 to 2.
/// </summary>
public enum ScreenEffectAnchor
{
	None,
	HUD_HealthBar,
	HUD_ShieldBar
}
