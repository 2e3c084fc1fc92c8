/*
 * Keeps one card highlight active out of six named colors and tints the card FX camera to match.
 * Awake registers the instance and fills two dictionaries with the same keys, so i() returns null
 * before Awake and setHighlight needs Awake to have run. CreateCardFX instantiates the FX prefab
 * under a given parent.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardFXParticlesManager : MonoBehaviour {
	 private static  CardFXParticlesManager _instance;
	public GameObject highlightGreen,highlightOrange,highlightRed,highlightPink,highlightBlue,highlightLtBlue;
	private Dictionary<string,GameObject> pHighlight;
	
	public Camera cardFXCamera,cardFXCamera_green,cardFXCamera_ltBlue;
	private Dictionary<string,Color32> pCameraColor;
    public Color32 cameraGreen = new Color32(0x00, 0x64, 0x00, 0x00);
    public Color32 cameraOrange = new Color32(0x4F,0x1F,0x0A,0x0);
    public Color32 cameraRed = new Color32(0x0,0x0,0x0,0x0);
    public Color32 cameraPink = new Color32(0x0,0x0,0x0,0x0);
    public Color32 cameraBlue = new Color32(0x0,0x0,0x0,0x0);
    public Color32 cameraLtBlue = new Color32(0x0,0x0,0x0,0x0);
	 [SerializeField] 
	private GameObject cardFXPrefab;
    
	public static CardFXParticlesManager i(){
		return _instance;
	}
	private GameObject pCurrenthighlight;
	
	void Awake () {
		_instance = this;
		pHighlight=new Dictionary<string,GameObject>();
		pCameraColor=new Dictionary<string,Color32>();
		pHighlight.Add("green",highlightGreen);
		pCameraColor.Add("green",cameraGreen);
		pHighlight.Add("orange",highlightOrange);
		pCameraColor.Add("orange",cameraOrange);
		pHighlight.Add("red",highlightRed);
		pCameraColor.Add("red",cameraRed);
		pHighlight.Add("pink",highlightPink);
		pCameraColor.Add("pink",cameraPink);
		pHighlight.Add("blue",highlightBlue);
		pCameraColor.Add("blue",cameraBlue);
		pHighlight.Add("ltBlue",highlightLtBlue);
		pCameraColor.Add("ltBlue",cameraLtBlue);
		
	}
	public bool setHighlight(string color){
		// Returns true for a known key with an assigned object, even when that highlight is
		// already current. Unknown keys or null objects return false and leave the current
		// highlight on.
		if (pHighlight.ContainsKey(color)&&pHighlight[color]!=null){
			if (pCurrenthighlight!=pHighlight[color]){
				if (pCurrenthighlight!=null){
					pCurrenthighlight.SetActive(false);
				}
				pCurrenthighlight=pHighlight[color];
				pCurrenthighlight.SetActive(true);
				// Only cardFXCamera is tinted; the green and ltBlue cameras are not touched here.
				cardFXCamera.backgroundColor=pCameraColor[color];
			}
			 
			return true;
		}
		return false;
	}
	public GameObject CreateCardFX(Transform parent,Vector3 position,Vector3 rotation){
		GameObject go=Instantiate(cardFXPrefab,parent.position,Quaternion.Euler(rotation));
		DomUtils.AddParentLast(go.transform,parent);
		// Instantiate places the object at the parent's world position, so position and rotation
		// are applied again as local values after parenting.
		go.transform.localPosition=position;
		go.transform.localRotation=Quaternion.Euler(rotation);
		return go;
	}

}
