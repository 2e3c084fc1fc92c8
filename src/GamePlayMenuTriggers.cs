/*
 * Shows a panel that lists triggers from a JSON array, with two action buttons taken from a second
 * JSON array. show puts a fresh container under pContent, adds one row per trigger from a prefab,
 * sizes the scroll area and then activates the panel. clickButton sends the chosen button id
 * through the client's UI sender and then calls clickExit. clickExit destroys the container with
 * its rows and hides the panel. clickShow and clickHide only fold or unfold the panel body while
 * it stays open.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayMenuTriggers : MonoBehaviour
{
    public Image pBackground;
    public GameObject pBtn_hide;
    public GameObject pBtn_show;
    public RectTransform pMove;
    public Transform pPrefabTrigger;
    public Text pTitle;
    public GameObject pContent;
    public GamePlayMenuTriggerButton pDone;
    public GamePlayMenuTriggerButton pResolveAll;
    public Scrollbar pScroll;

    List<GamePlayMenuTrigger> pTriggers = new List<GamePlayMenuTrigger>();
    private GameObject pContentTrigger;

    /// <summary>
    /// Unfolded state: the background is fully opaque, the body is shown, and only the hide button
    /// is visible.
    /// </summary>
    public void clickShow()
    {
        pBackground.color = new Color(1, 1, 1, 1f);
        pMove.gameObject.SetActive(true);
        pBtn_hide.SetActive(true);
        pBtn_show.SetActive(false);
    }
    public void clickHide()
    {
        // Folded state keeps the background faintly visible at 20% alpha so the panel can still be
        // found and reopened.
        pBackground.color = new Color(1, 1, 1, 0.2f);
        pMove.gameObject.SetActive(false);
        pBtn_hide.SetActive(false);
        pBtn_show.SetActive(true);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void show(string text, SimpleJSON.JSONArray buttons, SimpleJSON.JSONArray triggers)
    {
        // One container per show holds every row, so cleanTriggers can remove all of them with a
        // single Destroy.
        pContentTrigger = new GameObject("ContentTriggers");
        DomUtils.AddParentLast(pContentTrigger.transform, pContent.transform);

        pContentTrigger.transform.localPosition = new Vector3(0, 0, 0);
        pContentTrigger.transform.localRotation = Quaternion.Euler(0, 0, 0);
        pContentTrigger.transform.localScale = new Vector3(1, 1, 1);
        pTitle.text = text;

        int count = 0;
        // count is both the number of rows and the index of the next row, which createTrigger
        // turns into a vertical offset.
        foreach (SimpleJSON.JSONNode data in triggers.Childs)
        {
            pTriggers.Add(createTrigger(count, data));
            count++;
        }

        RectTransform rect = pContent.GetComponent<RectTransform>();
        // Rows are 160 units tall. With 5 triggers the content is 800 high and the scrollbar is
        // shown; up to 3 rows fit the fixed height of 470.
        if (count > 3)
        {
            pScroll.gameObject.SetActive(true);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, count * 160);
        }
        else
        {
            pScroll.gameObject.SetActive(false);
            rect.sizeDelta = new Vector2(rect.sizeDelta.x, 470);
        }

        // Resets the scroll offset so a reopened panel starts at the top.
        pContent.transform.localPosition = new Vector3();

        // Needs at least two buttons: the first feeds pDone and the second pResolveAll. With
        // fewer, indexing throws.
        List<DataButton> buttonsList = getButtons(buttons);
        pDone.show(buttonsList[0].pId, buttonsList[0].pText);
        pResolveAll.show(buttonsList[1].pId, buttonsList[1].pText);

        base.gameObject.SetActive(true);
    }
    /// <summary>
    /// Builds one DataButton for each JSON child, keeping the array order.
    /// </summary>
    public static List<DataButton> getButtons(SimpleJSON.JSONArray buttons)
    {
        List<DataButton> list = new List<DataButton>();
        foreach (SimpleJSON.JSONNode data in buttons.Childs)
        {
            DataButton button = new DataButton();
            button.pId    = data["id"].Value;
            button.pName  = data["name"].Value;
            button.pImage = data["image"].Value;
            button.pText  = data["image"].Value;
            list.Add(button);
        }
        return list;
    }

    /// <summary>
    /// Both the list and the container must be cleared, or the next show would add rows beside the
    /// old ones.
    /// </summary>
    private void cleanTriggers()
    {
        pTriggers.Clear();
        Destroy(pContentTrigger);
        pContentTrigger = null;
    }
    public void clickExit()
    {
        cleanTriggers();
        base.gameObject.SetActive(false);
    }
    public void clickButton(string id)
    {
        DomClient.i().uiSend.uiMultiSelectResponseButton(id);
        clickExit();
    }
    /// <summary>
    /// The prefab is cloned, but the GamePlayMenuTrigger found in its children is what gets
    /// parented under the container and positioned.
    /// </summary>
    private GamePlayMenuTrigger createTrigger(int index,SimpleJSON.JSONNode data)
    {
        Transform trigger = Instantiate(pPrefabTrigger.transform);
        GamePlayMenuTrigger gui = trigger.GetComponentInChildren<GamePlayMenuTrigger>();
        if (gui == null || pPrefabTrigger == null || pPrefabTrigger.transform == null)
        {
            Debug.LogError("Something's wrongfully null here");
        }
        DomUtils.AddParentLast(gui.transform, pContentTrigger.transform);
        gui.transform.localScale = new Vector3(1, 1, 1);
        // Stacks rows downward. For example, index 2 sits at y = -320.
        gui.transform.localPosition = new Vector3(0, -index * 160, 0);
        gui.setData(data);
        gui.gameObject.SetActive(true);
        gui.name = "trigger" + index;
        return gui;
    }
}
