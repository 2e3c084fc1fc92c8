/*
 * Sets up the options panel. On Awake it syncs the sound and music toggles with the stored
 * settings and sends later toggle changes to the main menu. It hides the resolution and fullscreen
 * controls and enlarges the layout on phones. Toggle shows or hides the panel and re-syncs the
 * settings each time the panel opens. It also has static helpers that read the screen resolution.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kender.uGUI;

public class MainMenuOptions : MonoBehaviour
{
    #pragma warning disable 0649
    [SerializeField]
    GameObject pBtnRestorePurchases;
    #pragma warning restore 0649

    // Serialized
    [SerializeField]
    private Text resolutionLabel;
    [SerializeField]
    private Text fullscreenLabel;
    [SerializeField]
    private ComboBox resolutionsComboBox;
    [SerializeField]
    private Toggle fullscreenToggle;
    [SerializeField]
    private Toggle soundFXToggle;
    [SerializeField]
    private Toggle musicToggle;
    [SerializeField]
    private Text activeDisplayLabel;
    [SerializeField]
    private ComboBox activeDisplayComboBox;
    [SerializeField]
    private GameObject restartDialog;
    [SerializeField]
    private GameObject pSoundPanel;
    [SerializeField]
    private GameObject pMusicPanel;

    // Private data
    private MainMenu mm;
    /// <summary>
    /// True while initSettings writes the toggles, so the handlers do not treat those writes as
    /// clicks.
    /// </summary>
    private bool ignoreClicks = false;
    private bool pInitCombobox = false;
    private bool awaken = false;

    void Awake()
    {
        // Set before initSettings, whose guard skips all work until Awake has run.
        awaken = true;
        initSettings();
        mm = MainMenu.i();
        
        // Listeners are added only after the initial sync, so the startup values are not sent to
        // the main menu.
        soundFXToggle.onValueChanged.AddListener(toggleSoundFX);
        musicToggle.onValueChanged.AddListener(toggleMusic);

        resolutionLabel.gameObject.SetActive(false);
        fullscreenLabel.gameObject.SetActive(false);
        resolutionsComboBox.gameObject.SetActive(false);
        fullscreenToggle.gameObject.SetActive(false);

        if (DomConfig.isPhone())
        {
            // On phones the two panels swap sides and everything is drawn at 1.5x scale.
            pSoundPanel.transform.localPosition = new Vector3(50, -100, 0);
            pMusicPanel.transform.localPosition = new Vector3(-50, -100, 0);
            pSoundPanel.transform.localScale = new Vector3(1.5f, 1.5f,1);
            pMusicPanel.transform.localScale = new Vector3(1.5f, 1.5f, 1);
            transform.localScale = new Vector3(1.5f, 1.5f, 1);
        }
    }


    public void clickRestorePurchases()
    {
    }

    private void initCombobox()
    {
        if (pInitCombobox)
            return;

        pInitCombobox = true;
    }

    public void initSettings()
    {
        if (awaken)
        {
            ignoreClicks = true;
            // A toggle is on when its setting is disabled, so the handlers pass the toggle value
            // straight to the main menu.
            soundFXToggle.isOn = !DomSetting.isSoundFxEnabled();
            musicToggle.isOn = !DomSetting.isMusicEnabled();
            ignoreClicks = false;
        }
    }

    public void Toggle(bool enabled)
    {
        gameObject.SetActive(enabled);
        if (enabled)
            initSettings();
    }

    public void toggleMusic(bool val)
    {
        if(!ignoreClicks)
        {
            mm.musicToggle(val);
        }
    }

    public void toggleSoundFX(bool val)
    {
        if (!ignoreClicks)
        {
            mm.soundFXToggle(val);
        }
    }

    public void toggleFullscreen( bool val)
    {
    }
    public void onResolutionSelected(int idx)
    {
    }
    public static void checkScreen()
    {
    }

    public static Resolution getResolutionLowerHeight(List<Resolution> resolutions, Resolution resolution)
    {
        // Get the next lowest resolution in height (e.g. 1920x1080, we cant get 1920x1200 which is above it in height) with the largest width
        int endIndex = resolutions.Count - 1;
        // Scans from the end and returns the first entry that is shorter. For example, with
        // [1280x720, 1920x1080, 1920x1200] and 1920x1200 current, it returns 1920x1080. An empty
        // list, or one with nothing shorter, returns the input unchanged.
        for (int i = endIndex; i >= 0; --i)
        {
            Resolution res = resolutions[i];
            if (res.height < resolution.height)
            {
                return res;
            }
        }
        return resolution;
    }


    public static Resolution getResolution()
    {
        return Screen.currentResolution;
    }

    public static void setResolution(int width, int height, bool fs)
    {
    }


   private void onActiveDisplaySelected(int idx)
    {
    }

  

    public void closeRestartDialog()
    {
        restartDialog.SetActive(false);
    }
}
