/*
 * Wires the About screen's back and credits buttons; each hides this screen and enables the main
 * or credits screen held by Progression.
 */
using UnityEngine;

public class UIAbout : MUIScreen
{
  private Progression progression;

  protected void Start()
  {
    // Init runs here only if no earlier call initialized the screen.
    if (!this.initialized)
      this.Init();
    this.progression = Progression.instance;
    this["BtnGoBack"].AddClickCallback(new MUIClickCallback(this.OnBtnGoBackClicked));
    this["BtnCredits"].AddClickCallback(new MUIClickCallback(this.OnBtnCreditsClicked));
  }

  private void OnBtnGoBackClicked(MUIElement elem)
  {
    this.SetEnabled(false);
    this.progression.mainScreen.SetEnabled(true);
  }

  private void OnBtnCreditsClicked(MUIElement elem)
  {
    this.SetEnabled(false);
    this.progression.Credits.SetEnabled(true);
  }
}
