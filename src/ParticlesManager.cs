/*
 * Turns effect messages in JSON into particles that fly from a card in play to a zone, card or
 * counter. createVFX sends effects whose destination area name contains "Count" to createVFXCount,
 * and card or curse effects to createVFXCard. Each of these returns early when particles are off
 * or the particle level is below 2. Both resolve screen positions through the HUD's card zones and
 * counters, and createParticle spawns the prefab under content with its destination set on
 * ParticleMove.
 */
using UnityEngine;
using System;
using SimpleJSON;
using UnityEngine.UI;

public class ParticlesManager : MonoBehaviour {
	public GameObject pGoldBall,pBlueBall,pWhiteBall,pOrangeBall,pRavenBall,pVictoryBall,pCat3buy,pCat3buy_orange,pParticleBane,pParticleTrade,pParticleEmbargo,pParticleChat;
	public RectTransform content;
	private static  ParticlesManager _instance =null;
	public static ParticlesManager i (){
		if (_instance==null){
			_instance = new ParticlesManager (); 
		}
		return _instance;
	}
	public void createVFX(JSONNode effect){

		if (!DomConfig.getParticlesEnabled() || DomSetting.getParticlesLevel()<2 ){
			return;
		}
		// The Count check comes first, so a card effect that goes into a counter takes the count
		// path.
		if (effect["destination"]["area"]["name"].Value.Contains("Count")){
			createVFXCount(effect);
		}else if (effect["type"].Value=="card"||effect["type"].Value=="curse"){
			createVFXCard(effect);
		}
	}

	/// <summary>
	/// Any other type returns null, and callers then skip the effect.
	/// </summary>
	private GameObject getVFXPrefab(string type){
		if (type=="coin"){
			return pGoldBall;
		}if (type=="buy"){
			return pBlueBall;
		}if (type=="action"){
			return pWhiteBall;
		}if (type=="card"){
			return pOrangeBall;
		}if (type=="curse"){
			return pRavenBall;
		}
		return null;
	}
    private void createVFXCard(JSONNode effect)
	{
		if (!DomConfig.getParticlesEnabled() || DomSetting.getParticlesLevel()<2 ){
			return;
		}
		string type = effect["type"].Value ;
		GameObject vfxPrefab=getVFXPrefab(type);
		if (vfxPrefab!=null){
			string nameSource=effect["source"]["area"]["name"].Value;
			if (nameSource=="play"){
				string nameCardSource=effect["source"]["card"].Value;
				Card cardSource=GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(nameCardSource);
				if (cardSource!=null){
					string nameZoneDestination=effect["destination"]["area"]["name"].Value;
 
					// An empty playerIndex means a shared zone. Otherwise the zone name gets "."
					// plus the index after possession and swap mapping, so "discard" becomes, for
					// example, "discard.1".
					if (effect["destination"]["area"]["playerIndex"].Value!=String.Empty){
						nameZoneDestination=nameZoneDestination+"."+DomClient.i().nodeReceive.getSwapPlayer(DomClient.i().nodeReceive.getPossesionPlayer(effect["destination"]["area"]["playerIndex"].AsInt));
					}
					string supplyId=effect["destination"]["area"]["supplyDeck"].Value;
					nameZoneDestination=GamePlayHud.i().pCardManager.getCardZone(nameZoneDestination,supplyId);
 
					if (GamePlayHud.i().pCardManager.pZones.ContainsKey(nameZoneDestination)){
						Vector3 posSource=cardSource.getPosEffect();
						// A play destination targets a specific card. Any other zone uses its
						// particle point, and only while the zone's parent object is active.
						if (nameZoneDestination=="play"){
							// As with the source, a destination card not in play is skipped.
							Card cardDestination=GamePlayHud.i().pCardManager.pZones[nameZoneDestination].getCardFromName(effect["destination"]["card"].Value);
							if (cardDestination!=null){
								createParticle(vfxPrefab,posSource,cardDestination.getPosEffect());
							}
						}else if (GamePlayHud.i().pCardManager.pZones[nameZoneDestination].transform.parent.gameObject.activeSelf){
							
							createParticle(vfxPrefab,posSource,GamePlayHud.i().pCardManager.pZones[nameZoneDestination].getPosParticles());
						}
					}
				}
			}
		}
	}
	private void createVFXCount(JSONNode effect)
	{
		if (!DomConfig.getParticlesEnabled() || DomSetting.getParticlesLevel()<2){
			return;
		}
		string type = effect["type"].Value ;
		GameObject vfxPrefab=getVFXPrefab(type);
		if (vfxPrefab!=null){
			
			string nameSource=effect["source"]["area"]["name"].Value;
			if (nameSource=="play"){
				string nameDestination=effect["destination"]["area"]["name"].Value;
				string nameCardSource=effect["source"]["card"].Value;
				Card cardSource=GamePlayHud.i().pCardManager.pZones["play"].getCardFromName(nameCardSource);
				if (cardSource!=null){
					// origen
					Vector3 posSource=cardSource.getPosEffect();
					// Overrides the type's prefab, but the type must still map to a prefab for the
					// code to get this far.
					if (nameDestination=="victoryPointTokenCount"){
						vfxPrefab=pVictoryBall;
					}
					// destino 
					if (effect["destination"]["area"]["playerIndex"].Value!=String.Empty){
						int playerIndex=DomClient.i().nodeReceive.getSwapPlayer(DomClient.i().nodeReceive.getPossesionPlayer(effect["destination"]["area"]["playerIndex"].AsInt));
						Vector3 posDestination=GamePlayHud.i().pPlayers[playerIndex].pCounters.getPosEffect(nameDestination);
						createParticle(vfxPrefab,posSource,posDestination);
					}else{
						createParticle(vfxPrefab,posSource,GamePlayHud.i().pCounters.getPosCounter(nameDestination));
					}
				}
			}else if (nameSource=="coinTokenCount"){
				string nameDestination=effect["destination"]["area"]["name"].Value;
				// Coin token effects start at the owning player's counter and always end at the
				// HUD counter.
				int playerIndex=DomClient.i().nodeReceive.getSwapPlayer(DomClient.i().nodeReceive.getPossesionPlayer(effect["source"]["area"]["playerIndex"].AsInt));
				Vector3 posSource=GamePlayHud.i().pPlayers[playerIndex].pCounters.getPosEffect(nameSource);
				createParticle(vfxPrefab,posSource,GamePlayHud.i().pCounters.getPosCounter(nameDestination));
			}
			
		}
	}
	private ParticleMove createParticle(GameObject vfxPrefab,Vector3 posSource,Vector3 posDestination){
		// Only the source is multiplied by ParticleCamera.SCALE; the destination is handed to
		// ParticleMove as given.
		posSource*=ParticleCamera.SCALE;
		GameObject go=Instantiate(vfxPrefab,posSource,Quaternion.Euler(0,0,0));
		ParticleMove particle=go.GetComponentInChildren<ParticleMove>();
		// The ParticleMove object found among the prefab's children is parented under content, and
		// its local transform is reset after parenting.
		DomUtils.AddParentLast(particle.transform,content);
		particle.transform.localPosition=posSource;
		particle.transform.localRotation=Quaternion.Euler(0,0,0);
		particle.transform.localScale=new Vector3(1,1,1);
		particle.pPosDestination=posDestination;
		particle.gameObject.SetActive(true);
		return particle;
	}
	/// <summary>
	/// Uses the same placement as createParticle but for a stationary object: the whole instance is
	/// parented and returned, with no destination set.
	/// </summary>
	public GameObject getParticles(GameObject vfxPrefab,Vector3 pos){
		pos*=ParticleCamera.SCALE;
		GameObject go=Instantiate(vfxPrefab,pos,Quaternion.Euler(0,0,0));
		DomUtils.AddParentLast(go.transform,content);
		go.transform.localPosition=pos;
		go.transform.localRotation=Quaternion.Euler(0,0,0);
		go.transform.localScale=new Vector3(1,1,1);
		go.gameObject.SetActive(true);
		return go;
	}

	/// <summary>
	/// Registers this scene instance for i().
	/// </summary>
	void Awake () {
		_instance = this;

	}

	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
