/*
 * Forwards card names and log lines to a GamePlayLogContainer. setScrollBarEnabled keeps the
 * container's scroll flag and the scrollbar object's visibility in step.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlaySideLog : MonoBehaviour
{
    public RectTransform rectTransform;
    public GamePlayLogContainer logContainer;
    public GameObject containerParent;
    public GameObject scrollBarGO;
    public void setListNames(List<string> allCards)
    {
        logContainer.setListNames(allCards);
    }

    public void addLogLine(string line)
    {
        logContainer.addLogLine(line);
    }

    public void setScrollBarEnabled(bool enable)
    {
        logContainer.scrollBarEnable = enable;
        scrollBarGO.SetActive(enable);
    }

}
