/*
 * Settings dialog. setSetting loads the stored values into the controls, shows the panel and
 * blocks card input, and clickExit saves the speed slider and restores input. Each toggle writes
 * to DomSetting when its handler runs, but speed is saved only on exit. The three particle toggles
 * act as one choice among levels 2, 1 and 0.
 */
using UnityEngine;
using UnityEngine.UI;

public class GamePlayMenuSetting : MonoBehaviour
{
	public Slider pSpeed;
	public GameObject pContent;
	public Toggle particlesAll;
	public Toggle particlesStationaryOnly;
	public Toggle particlesMinimal;
	public Toggle musicToggle;
	public Toggle soundFXToggle;
	public Toggle duplicateToggle;
	public Toggle eventsToggle;

	public void setSetting()
	{
		// The music and sound toggles are inverted: on means the feature is disabled, which
		// matches the negation in their handlers.
		musicToggle.isOn = !DomSetting.isMusicEnabled ();
		soundFXToggle.isOn = !DomSetting.isSoundFxEnabled ();
		duplicateToggle.isOn = DomSetting.isStackCardEnabled ();
		eventsToggle.isOn = DomSetting.isEventsBefore ();
		pSpeed.value = DomSetting.getSpeedCard ();
		this.gameObject.SetActive (true);
		GamePlayHud.i().pCardManager.pInputEnable = false;
		setParticles ();
		checkZoom ();
	}

	private void checkZoom()
	{
		// pContent is optional; with zoom on, the content is scaled to 1.2.
		if (pContent != null && DomConfig.getZoom () == true) {
			pContent.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		}
	}

	public void clickExit()
	{
		DomSetting.setSpeedCard (pSpeed.value);
		this.gameObject.SetActive (false);
		GamePlayHud.i().pCardManager.pInputEnable = true;
	}

	public void setParticles()
	{
		int particlesLevel = DomSetting.getParticlesLevel ();
		// Any level other than 2 or 1 selects the minimal toggle.
		if (particlesLevel == 2) {
			particlesAll.isOn = true;
			particlesStationaryOnly.isOn = false;
			particlesMinimal.isOn = false;
		} else if (particlesLevel == 1) {
			particlesAll.isOn = false;
			particlesStationaryOnly.isOn = true;
			particlesMinimal.isOn = false;		
		} else {
			particlesAll.isOn = false;
			particlesStationaryOnly.isOn = false;
			particlesMinimal.isOn = true;		
		}
	}

	public void onParticlesAll()
	{
		// The guard ignores calls while this toggle is off, so when another particle handler
		// clears it, nothing happens here.
		if (particlesAll.isOn) {
			DomSetting.setParticlesLevel (2);
			particlesStationaryOnly.isOn = false;
			particlesMinimal.isOn = false;
			GamePlayHud.i().initParticlesLayer();
		}
	}

	public void onParticlesStationaryOnly()
	{
		if (particlesStationaryOnly.isOn) {
			DomSetting.setParticlesLevel (1);
			particlesAll.isOn = false;
			particlesMinimal.isOn = false;
			GamePlayHud.i().initParticlesLayer();
		}
	}
	
	public void onParticlesMinimal()
	{
		if (particlesMinimal.isOn) {
			DomSetting.setParticlesLevel (0);
			particlesStationaryOnly.isOn = false;
			particlesAll.isOn = false;
			GamePlayHud.i().initParticlesLayer();
		}
	}

	public void onMusicToggle()
	{
		DomSetting.setMusicEnabled (!musicToggle.isOn);
	}

	public void onSoundFXToggle()
	{
		DomSetting.setSoundFxEnabled (!soundFXToggle.isOn);
	}

	public void onStackDuplicatesToggle()
	{
		// After the choice is stored, the local hand zone hand.0 is resorted and its highlights
		// are refreshed so the stacking change shows at once.
		DomSetting.setStackCardEnabled (duplicateToggle.isOn);
		(GamePlayHud.i().pCardManager.pZones["hand.0"] as CardZoneHand).sortCards ();
		GamePlayHud.i().pCardManager.pZones["hand.0"].setHighlightDestinationDelay();
	}

	public void onEventsToggle()
	{
		DomSetting.setEventsBefore (eventsToggle.isOn);
	}
}
