/*
 * Runs an avatar picker that shows the current avatar in the middle of three image slots, with its
 * neighbours on either side. The avatars come from a male or a female id list, each fetched once
 * from DataManager and then kept. setView must run first: it finds the given id, picks the list
 * and index, then draws and shows the panel. The arrow, gender and random buttons move pIndex
 * within the chosen list and redraw. clickOK sends the current id to the main menu and the user
 * profile, then hides the panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class MenuSelectYourAvatar : MonoBehaviour
{
	public GameObject pBtnLeft;
	public GameObject pBtnRight;
	public List<Image> pImgSelect;
	public List<Image> pImgAvatar;
	public GameObject pObjAvatarLeft;
	public GameObject pObjAvatarRight;
	
	private int pSelect = 0;
	private List<string> pAvatarMaleIds = null;
	private List<string> pAvatarFemaleIds = null;
	private int pIndex = 0;
	private string pGender = "Male";
	
	public void setView(string avatarId)
	{
		// Fetched on the first call only; later calls reuse the same lists, including any id
		// appended below.
		if(pAvatarMaleIds == null) pAvatarMaleIds = DataManager.i().getAvatarMaleIds();
		if(pAvatarFemaleIds == null) pAvatarFemaleIds = DataManager.i().getAvatarFemaleIds();
		
		if(pAvatarMaleIds.IndexOf(avatarId) >= 0)
		{
			pIndex = pAvatarMaleIds.IndexOf(avatarId);
			pGender = "Male";
		}
		else if(pAvatarFemaleIds.IndexOf(avatarId) >= 0)
		{
			pIndex = pAvatarFemaleIds.IndexOf(avatarId);
			pGender = "Female";
		}
		else
		{
			// An id found in neither list is appended to the male list and selected; e.g. with
			// five male ids it gets index 5, the last, so the right arrow hides.
			pIndex = pAvatarMaleIds.Count;
			pAvatarMaleIds.Add(avatarId);
			pGender = "Male";
		}
		setImage();
		gameObject.SetActive(true);
	}
	
	private void setImage()
	{
		// Slot 0 shows the previous avatar and slot 2 the next; each side's arrow and preview hide
		// at the list's ends.
		if(pIndex > 0){
			setImageFromId(getList()[pIndex-1], 0);
			pBtnLeft.SetActive(true);
			pObjAvatarLeft.SetActive(true);
		}
		else
		{
			pBtnLeft.SetActive(false);
			pObjAvatarLeft.SetActive(false);
		}
		
		setImageFromId(getList()[pIndex], 1);
		
		if(pIndex < getList().Count - 1)
		{
			setImageFromId(getList()[pIndex + 1], 2);
			pBtnRight.SetActive(true);
			pObjAvatarRight.SetActive(true);
		}
		else
		{
			pBtnRight.SetActive(false);
			pObjAvatarRight.SetActive(false);
		}
	}
	
	private List<string> getList()
	{
		if(pGender == "Female") return pAvatarFemaleIds;
		return pAvatarMaleIds;
	}
	
	private void setImageFromId(string id, int pos)
	{
		pImgAvatar[pos].sprite = DomClient.i().assetManager.GetAssetFromBundle<Sprite>("avatarbody", id + "_3_SpriteSheet");
	}
	
	public void clickOK()
	{
		MainMenu menu = MainMenu.i();
		string myAvatar = getList()[pIndex];
		menu.setProfileAvatar(myAvatar);
		menu.savingProfile = true;
		DomUser.i().updateProfileAvatar(myAvatar);
		gameObject.SetActive(false);
	}
	
	public void clickLeft()
	{
		pIndex--;
		if(pIndex < 0) pIndex = 0;
		setImage();
	}
	
	public void clickRight()
	{
		pIndex++;
		if(pIndex > getList().Count-1) pIndex = getList().Count-1;
		setImage();
	}
	
	public void clickMale()
	{
		if(pGender != "Male")
		{
			pGender = "Male";
			// Clamps when the new list is shorter, e.g. index 7 with five female ids becomes 4.
			if(pIndex > getList().Count-1) pIndex = getList().Count-1;
			setImage();
		}
	}
	
	public void clickFemale()
	{
		if(pGender != "Female")
		{
			pGender = "Female";
			if(pIndex > getList().Count-1) pIndex = getList().Count-1;
			setImage();
		}
	}
	public void clickRamdomLook(){
        // Range with int bounds excludes the maximum, so Count lets every entry be picked.
        int randomIndex = UnityEngine.Random.Range(0,getList().Count);
		pIndex = randomIndex;
		setImage();		
	}
	public void clickAvatar1()
	{
	}
	
	public void clickAvatar2()
	{
	}
	public void clickAvatar3()
	{
	}
}
