/*
 * Cross-fades a list of background images as turns pass. setTurnPlayer turns the turn count into a
 * target between 0 and 1 and starts a coroutine that steps pInterpolation toward it. At each step
 * createBackground maps the value onto two neighbouring images and hides the rest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GamePlayBackground : MonoBehaviour {
	
	// Fields ---------------------------------------------------
	// Interpolacion x0,x1 de 0 a 1.
	private float pInterpolation;
	private float pInterpolationDelta;
	
	public List<Image> pImages;
	
	private bool stop;
	
	private int pNumPlayerTurns;
	private int pNumPlayers;

	// Methods --------------------------------------------------
	// Use this for initialization
	void Start () {
		setInterpolation(0);
		pNumPlayerTurns=0;
		// Any setPlayers call made before Start is overwritten by this default.
		pNumPlayers=2;
		 
	}
   
    // Update is called once per frame
	void Update () {
   
	}
	public void setPlayers(int numPlayers){
		if (pNumPlayers!=numPlayers){
			pNumPlayers=numPlayers;
		}
	}
	public void setTurnPlayer(int numPlayerTurns){
		 
		if (pNumPlayerTurns!=numPlayerTurns){
			pNumPlayerTurns=numPlayerTurns;
			// Example: 2 players at turn 10 gives 10/40 = 0.25; turn 40 or later caps at 1.
			pInterpolationDelta=Mathf.Min(1,numPlayerTurns/(20f*pNumPlayers));
			// Stops a running transition, so the new one starts from the current mid-way value.
			StopAllCoroutines();
			 
			StartCoroutine(setInterpolationDelta());
		}

		 
		 
	}
	public IEnumerator setInterpolationDelta(){
		float transitionTime=2.0f;
		int numSteps=10;
		
		float i0=pInterpolation;
		float i1=pInterpolationDelta;
			
		// This makes eleven setInterpolation calls with ten 0.2 s waits, running from i0 through
		// i0+10*delta, which equals the target.
		float deltaPerStep=(i1-i0)/(numSteps);
		int count=0;
		bool stop=false;
		float interpolation=pInterpolation;
		while(!stop){
			
			setInterpolation(interpolation);
			count++;
			if (count>numSteps){
				stop=true;
			}else{
				yield return new WaitForSeconds(transitionTime/numSteps);
			}
			interpolation+=deltaPerStep;
		}
	}
	private void setInterpolation(float interpolation){
		pInterpolation=interpolation;
		createBackground(pInterpolation);
	}


	// x de 0 a 1
	private void createBackground(float x){
		
		int maxIndex=pImages.Count-1;
		
		// Example with five images: x=0.3 gives 1.2, so index0=1, index1=2, and index0 is drawn at
		// alpha 0.8. At x=1 both indices point to the last image, and the index0 branch gives it
		// alpha 1.
		int index0=Mathf.FloorToInt(x*maxIndex);
		index0=Mathf.Min(index0,maxIndex);
		int index1=Mathf.Min(index0+1,maxIndex);
		// nos interesa el procentaje sobre 2 bg
		 
		float x2=x*maxIndex-index0;
		float invx2=1-x2;
		x2=1;
		for (int i= maxIndex;i>=0 ;i--){
			if (i==index0){
				setImage(pImages[i],i,invx2);
				pImages[i].color=new Color(1.0f,1.0f,1.0f,invx2);
			}else if (i==index1){
				setImage(pImages[i],i,x2);
			}else{
				setImage(pImages[i],i,0);
			}
		}
	}
	public void cleanImages(){
		foreach (Image img in pImages){
			setImage(img,0,0);
		}
		this.gameObject.SetActive(false);
	}
     public void setImage(Image img,int index,float alpha){
	     if (alpha>0){
		     img.sprite = BackgroundLoader.getSpriteBackground("ui_dominion_background_"+(index+1));
		    img.color=new Color(1.0f,1.0f,1.0f,alpha);
		    img.gameObject.SetActive(true);
	     }else{
		    img.sprite=null;
		    img.gameObject.SetActive(false);
		    Resources.UnloadUnusedAssets();
	     }
     }
}
