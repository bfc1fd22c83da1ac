/*
 * Store screen that keeps the shown currency current. On every MUIUpdate while enabled, it pushes
 * inventory-derived scores to ChallengeManager: the count of owned equippable items for two
 * challenges and the minimum item level for two others. The equippable list is reloaded from
 * JsonManager on each enable, and the back button returns to the main screen.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIStore : MUIScreen
{
	private Progression progression;
    IList<EquippableSkin> equipable_entries;
	
	protected void Start() {
		if( !initialized ) {
			Init();
		}
		
		progression = Progression.instance;
		
		this["BtnGoBack"].AddClickCallback( OnBtnGoBackClicked );
		this["DiamondsCurrentTotal"].SetText ( InventoryManager.instance.GetBaseCurrency ().ToString() );
	}

	void OnEnable(){
		this["DiamondsCurrentTotal"].SetText ( InventoryManager.instance.GetBaseCurrency ().ToString() );
        // Null until the first enable, so MUIUpdate skips the owned-item count before that.
        equipable_entries = ((EquippableSkinData)JsonManager.JsonData["assets/template/resources/items_equippable.json.txt"]).entries;
	}
	
	private void OnBtnGoBackClicked(MUIElement elem) {
		SetEnabled(false);
		progression.mainScreen.SetEnabled(true);
	}

    public override void MUIUpdate() {
        // Does nothing outside play mode or while this component is disabled, including the base
        // update.
        if( !UnityEngine.Application.isPlaying || !enabled ) {
            return;
            
        }
        if( equipable_entries != null ) {
            int count = 0;
            string equipped = string.Empty;

            // Counts entries owned at least once; example: 3 owned items set both challenge scores
            // to 2.
            for(int i=0; i < equipable_entries.Count; ++i) {
                int itemCount = InventoryManager.instance.GetItemCount( equipable_entries[i].id );
                if( itemCount > 0 ) {
                    count++;
                }
            }
            ChallengeManager.instance.SetScore( "BreakOut Apprentice", count-1 );
            ChallengeManager.instance.SetScore( "BreakOut Master", count-1 );
        }
        
        ChallengeManager.instance.SetScore( "PowerUp Apprentice", InventoryManager.instance.GetMinimumItemLevel() );
        ChallengeManager.instance.SetScore( "PowerUp Master", InventoryManager.instance.GetMinimumItemLevel() );
        
        this["DiamondsCurrentTotal"].SetText( InventoryManager.instance.GetBaseCurrency().ToString() );
        // The base update runs after the score and label refresh.
        base.MUIUpdate();
    }
}
