/*
 * Puts a background sprite on a UI Image, looking first in the loaded asset bundle for the
 * screen's resolution and falling back to a sprite under the Resources background folder when the
 * bundle yields nothing or throws.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class BackgroundLoader : MonoBehaviour
{
	
	public Image pImage;
	public string pPath = string.Empty;
	
	private void Awake()
	{
		if(pImage == null)
		{
			pImage = GetComponent<Image>();
		}
		
		setImage(pPath);
		
	}
	
	public void setImage(string path)
	{
		pPath = path;
		// An empty path clears and hides the Image instead of loading anything.
		if(path != string.Empty)
		{
			pImage.sprite = getSpriteBackground(pPath);
			pImage.enabled = true;
		}
		else
		{
			pImage.sprite = null;
			pImage.enabled = false;
		}
	}
	
	public static Sprite getSpriteBackground(string path)
	{
		if(path != string.Empty)
			return getSprite(path);
		
		
		return null;
	}
	
	public static bool isHD()
	{
		// Screens 1152 pixels tall or taller count as HD and read the HD bundle.
		if(Screen.height < 1152)
			return false;
		
		return true;
	}
	
	private static Sprite getSprite(string path)
	{
		try
		{
			Sprite asset = null;
			if(isHD())
			{
				asset = DomClient.i().assetManager.GetAssetFromBundle<Sprite>("backgrounds_hd", path);
				
			}
			else
			{
				asset = DomClient.i().assetManager.GetAssetFromBundle<Sprite>("backgrounds_sd", path);
				
			}
			if(asset == null)
			{
				return Resources.Load<Sprite>("background/" + path);	
			}
			
			return asset;
		}
		catch(Exception)
		{
			return Resources.Load<Sprite>("background/" + path);
		}
	}
}
