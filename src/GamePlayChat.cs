/*
 * Runs a chat panel that shows incoming messages as a stack of cloned Text blocks inside a
 * scrolling content rect, and sends typed lines to the server. addText appends to the newest block
 * until its preferred height passes 200, then clones pText below it, with pLastHeight holding the
 * top offset of that newest block. Each new message is also recorded in pLines, so resizeWidth can
 * destroy every block and replay the history at a new width with resetSize set. Update hides
 * blocks outside the viewport whenever the scrollbar value changes, and on Enter either sends the
 * input or focuses it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class GamePlayChat : MonoBehaviour
{
    public RectTransform parentRect;

    public RectTransform chatRect;
    public Image pImgPrefab;
    public InputField pInputField;
    public Text pInputText;
    public Text pText;
    public Scrollbar pScrollBarV;
    public RectTransform pRectContent;
    private float pLastHeight;

    /// <summary>
    /// Line height, also used as font size under zoom: 32 on a zoomed phone, 24 on other zoomed
    /// devices, 17 without zoom; getNextLineHeight subtracts it so consecutive blocks overlap by
    /// one line.
    /// </summary>
    private float pHeightText
    {
        get
        {
            if (DomConfig.getZoom())
            {
                if (DomConfig.isPhone())
                    return 32;
                return 24;
            }
            return 17;
        }
    }

    private string lastFrom;
    private bool lastMessageDrewAvatar;
    private bool wasFocused;

    private List<Text> pListText = new List<Text>();
    private List<Image> pListImages = new List<Image>();
    private List<DataChat> pLines = new List<DataChat>();

    /// <summary>
    /// Scrollbar value at the last visibility pass; -1 lies outside a scrollbar's 0 to 1 range, so
    /// Update is forced to rerun visibleText on the next frame.
    /// </summary>
    public float lastLogPosition = -1;

    public GameObject pParticleChat;

    public string context;
    public RectTransform pSizeBackground;
    public RectTransform pSizeChatText;
    public RectTransform pSizeScroll;
    public RectTransform pSizeContent;
    public RectTransform pSizeText;
    public RectTransform pSizeInputField;

    /// <summary>
    /// Chooses a panel width from aspect ratio and whether the chat serves as the log; for example
    /// 16:10 outside the log gives 900, which resizeWidth turns into 720 under zoom.
    /// </summary>
    public void setSizeRatio(ASPECT_RATIO aspect_ratio, bool isLog)
    {
        if (aspect_ratio == ASPECT_RATIO._16_9)
        {
            if (isLog)
                resizeWidth(750);
            else
                resizeWidth(1000);
        }
        else if (aspect_ratio == ASPECT_RATIO._16_10 || aspect_ratio == ASPECT_RATIO._17_10)
        {
            if (isLog)
                resizeWidth(650);
            else
                resizeWidth(900);
        }
        else
        {
            if (isLog)
                resizeWidth(500);
            else
                resizeWidth(700);
        }
    }

    private void Update()
    {
        if (gameObject.activeSelf)
        {
            if(lastLogPosition != pScrollBarV.value)
                visibleText();
        }

        // The focus state saved from the previous frame decides the action: if the field was being
        // edited, the text is sent, otherwise an unfocused field is selected, so one key both
        // opens and submits the chat.
        if (Input.GetKeyDown("enter") || Input.GetKeyDown(KeyCode.Return))
        {
            if (wasFocused)
            {
                enterChat();
            }
            else if (!pInputField.isFocused)
            {
                focusTextField();
            }

        }

        wasFocused = pInputField.isFocused;
    }

    /// <summary>
    /// The argument is ignored; the text is read from the input field itself.
    /// </summary>
    public void EndChat(string str)
    {
        enterChat();
    }

    /// <summary>
    /// The viewport runs from begin down to begin - pSizeV, and a block stays active unless it lies
    /// wholly above or below it. Example: content at y 300 gives begin -300 and end -690, so a
    /// block spanning -100 to -250 is hidden.
    /// </summary>
    private void visibleText()
    {
        float begin = -pRectContent.localPosition.y;
        float end = begin - pSizeV;
        for (int i = 0, len = pListText.Count; i < len; i++)
        {
            float itemBegin = pListText[i].transform.localPosition.y;
            float itemEnd = itemBegin - pListText[i].preferredHeight;
            pListText[i].gameObject.SetActive(!(itemEnd > begin || itemBegin < end));
        }
        lastLogPosition = pScrollBarV.value;
    }

    /// <summary>
    /// Start offset for a new block: the current block's top plus its height, less one line.
    /// Example: pLastHeight 400, last block height 220, line height 17 gives 603.
    /// </summary>
    private float getNextLineHeight()
    {
        if (pListText.Count == 0)
            return 0;
        return (pLastHeight + pListText[pListText.Count - 1].preferredHeight) - pHeightText;
    }

    public void showChat()
    {
        gameObject.SetActive(true);
        StartCoroutine(delayScroll());
    }

    private IEnumerator delayScroll()
    {
        yield return new WaitForFixedUpdate();
        pScrollBarV.value = 0;
    }

    /// <summary>
    /// Empties only the template text and the replay history; cloned blocks stay until clearAll
    /// removes them.
    /// </summary>
    public void clearText()
    {
        pText.text = string.Empty;
        pLines.Clear();
    }

    /// <summary>
    /// Child widths keep fixed insets of 20 and 50 from the panel width. Without a background the
    /// method returns before clearing, so existing blocks keep their old layout.
    /// </summary>
    public void resizeWidth(float width)
    {
        if (DomConfig.getZoom())
        {
            width *= 0.8f;
        }

        // Not all config have background
        if (pSizeBackground == null) return;

        clearAll();
        pSizeBackground.sizeDelta = new Vector2(width, pSizeBackground.sizeDelta.y);
        pSizeChatText.sizeDelta = new Vector2(width, pSizeChatText.sizeDelta.y);
        pSizeScroll.sizeDelta = new Vector2(width - 20, pSizeScroll.sizeDelta.y);
        pSizeContent.sizeDelta = new Vector2(width - 20, pSizeContent.sizeDelta.y);
        pSizeText.sizeDelta = new Vector2(width - 50, pSizeText.sizeDelta.y);
        pSizeInputField.sizeDelta = new Vector2(width, pSizeInputField.sizeDelta.y);
        // Replays history with resetSize true, which skips re-recording, the sound and the
        // notification.
        for (int i = 0; i < pLines.Count; i++)
        {
            DataChat data = pLines[i];
            addText(data.pFromStr, data.pStr, false, data.pFrom, data.pAvatarId, true);
        }
        // Resetting lastLogPosition makes the next Update recompute visibility; an inactive panel
        // gets its scroll value set at once because a coroutine cannot start on it.
        pScrollBarV.value = 1;
        lastLogPosition = -1;
        if (gameObject.activeSelf)
            StartCoroutine(delayScroll());
        else
            pScrollBarV.value = 0;

    }

    /// <summary>
    /// Resetting lastFrom and lastMessageDrewAvatar means the first replayed message draws its
    /// avatar again.
    /// </summary>
    private void clearAll()
    {
        pText.text = string.Empty;
        lastFrom = null;
        lastMessageDrewAvatar = false;
        pLastHeight = 0;
        for (int i = 0; i < pListText.Count; i++)
            DestroyObject(pListText[i].gameObject);
        pListText.Clear();
        
        for (int i = 0; i < pListImages.Count; i++)
            DestroyObject(pListImages[i].gameObject);
        pListImages.Clear();

    }

    /// <summary>
    /// In zoom mode the template font size is set first so the clone inherits it; the clone is
    /// placed under the template's parent, pLastHeight below the template.
    /// </summary>
    private Text createText()
    {
        if (DomConfig.getZoom()) {
           pText.fontSize = (int) pHeightText;
        }

        RectTransform rect = (RectTransform)Instantiate(pText.transform, pText.transform.position, pText.transform.rotation);
        DomUtils.AddParentLast(rect, pText.transform.parent);
        rect.offsetMax = pText.rectTransform.offsetMax;
        rect.offsetMin = pText.rectTransform.offsetMin;
        rect.localScale = pText.transform.localScale;
        rect.localPosition = pText.transform.localPosition - new Vector3(0,pLastHeight,0);
        Text txt = rect.GetComponent<Text>();
        txt.text = string.Empty;
        rect.name = "txt";
        txt.gameObject.SetActive(true);

        return txt;
    }

    /// <summary>
    /// An avatar is drawn only when avatarId is given and the sender differs from the previous
    /// message's, so a run of messages from one sender shares a single head.
    /// </summary>
    public void addText(string fromStr, string str, bool lockVisible, string from, string avatarId, bool resetSize = false)
    {
        if (!resetSize)
            pLines.Add(new DataChat(fromStr, str, from, avatarId));

        int len = pListText.Count;
        Text txt = null;
        bool drawAvatar = (avatarId != null && (lastFrom == null || lastFrom != from));
        lastFrom = from;
        if (len > 0)
        {
            txt = pListText[len - 1];
            // Ensures the new message starts on its own line within the current block.
            if (txt.text.Length > 0 && txt.text[txt.text.Length - 1] != '\n')
                txt.text += '\n';
        }

        // Taken before a new block is added, so it measures from the block that just filled up.
        float nextLine = getNextLineHeight();
        // A new block starts when there is none or the current one is taller than 200.
        if (len < 1 || txt.preferredHeight > 200)
        {
            if (len > 0)
            {
                pLastHeight = nextLine;
            }
            pListText.Add(createText());
            len = pListText.Count;
            txt = pListText[len - 1];
        }
        if (drawAvatar)
        {
            // On non-phone layouts two avatar messages in a row get an extra blank line between
            // them.
            if (lastMessageDrewAvatar && !DomConfig.isPhone())
            {
                txt.text += "\n";
            }
            var avatar = ResourceHelper.getAvatarHead(avatarId);
            // The head is placed at the offset the next line would take, using the template's
            // preferred width.
            Image head = GamePlayUtils.drawImageFromSprite(avatar, pText.preferredWidth, getNextLineHeight(), pImgPrefab, false);
            // Kept so clearAll removes the head with the text.
            if (head != null)
                pListImages.Add(head);
            if (fromStr != null)
                txt.text += fromStr;
            str += '\n';
        }
        lastMessageDrewAvatar = drawAvatar;
        txt.text += str;
        setRectSize();

        pScrollBarV.value = 0;
        visibleText();

        // Only new messages scroll, and only while both this panel and its parent are active.
        if (!resetSize && gameObject.activeSelf && transform.parent.gameObject.activeSelf)
            StartCoroutine(delayScroll());

        if (lockVisible)
            gameObject.SetActive(true);

        // When the panel is hidden, a new message starts the HUD notification and spawns the chat
        // particle once, keeping it in pParticleChat for later calls.
        if (!resetSize)
        {
            if (!gameObject.activeSelf)
            {
                GamePlayHud.i().startChatNotificationAnimation();
                if (pParticleChat == null)
                    pParticleChat = ParticlesManager.i().getParticles(ParticlesManager.i().pParticleChat, GamePlayHud.i().getPosParticleChat());
            }

            DomClient.i().pSoundManager.playFx("chat");
        }
    }

    /// <summary>
    /// Content height is the newest block's top offset plus its height; the scrollbar shows only
    /// when that exceeds the viewport height pSizeV.
    /// </summary>
    private void setRectSize()
    {
        Text txt = pListText[pListText.Count - 1];
        float height = pLastHeight + txt.preferredHeight;
        pRectContent.sizeDelta = new Vector2(pRectContent.sizeDelta.x, height);

        pScrollBarV.gameObject.SetActive(pRectContent.sizeDelta.y > pSizeV);
    }

    public float pSizeV = 390;


    public void focusTextField()
    {
        pInputField.Select();
    }

    /// <summary>
    /// The field is cleared whatever it held; newlines are stripped and an empty result is not
    /// sent.
    /// </summary>
    private void enterChat()
    {
        string str = string.Empty + pInputField.text;
        pInputField.text = string.Empty;
        str = str.Replace("\n", string.Empty);
        if (str != string.Empty)
        {
            DomClient.i().uiSend.sendChat(str, context);
        }
    }
}
