/*
 * Inbox screen whose back button hides it and re-enables Progression's main screen, initializing
 * the screen at Start if needed.
 */
using UnityEngine;

public class UIInbox : MUIScreen
  {
    private Progression progression;

    protected void Start()
    {
      if (!this.initialized)
        this.Init();
      this.progression = Progression.instance;
      this["BtnGoBack"].AddClickCallback(new MUIClickCallback(this.OnBtnGoBackClicked));
    }

    private void OnBtnGoBackClicked(MUIElement elem)
    {
      this.SetEnabled(false);
      this.progression.mainScreen.SetEnabled(true);
    }
  }
