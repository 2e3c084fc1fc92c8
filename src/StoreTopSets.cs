/*
 * Lists sets and opens StoreTopSetInfo for a chosen name. Showing the screen calls addToStack, and
 * closing it calls removeFromStack and hides it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class StoreTopSets : ScreenWithBackButton {

    public  List<Image> pImage;
    public  List<Text> pSets;
    public  StoreTopSetInfo pInfo;

    public override void closeScreen() {
        clickBack();
    }

    public void setInfo(string set)
    {
        pInfo.setView( set );
    }

    public void setView()
    {
        gameObject.SetActive( true );
        addToStack( this );
    }

    public void clickBack()
    {
        removeFromStack( this );
        gameObject.SetActive( false );
    }
}
