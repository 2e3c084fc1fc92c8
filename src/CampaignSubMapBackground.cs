/*
 * Routes the back action for the campaign sub-map to campaignMap.clickCloseSubMap.
 */
using UnityEngine;

public class CampaignSubMapBackground : ScreenWithBackButton {
	
	public CampaignMap campaignMap;
	
	public override void closeScreen() {
		campaignMap.clickCloseSubMap();
	}
	
}
