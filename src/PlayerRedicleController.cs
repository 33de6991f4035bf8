/*
 * Drives a crosshair made of one main image and four arm images from a RedicleInfo. It switches
 * between a normal reticle, whose size and alpha follow a 0 to 1 scale, and a single run sprite.
 * SetInfo applies normal mode and fades the reticle in, and SetToRunMode swaps between the two
 * modes. Hide records whether the reticle was visible, so Show re-enables only what Hide turned
 * off. CrossHair and RedicleInfo are serializable data holding the sprites and limits.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayerRedicleController : MonoBehaviour
{
	public Image mainImage;
	public Image crossHairTopImage;
	public Image crossHairRightImage;
	public Image crossHairBottomImage;
	public Image crossHairLeftImage;
	public RedicleInfo info;
	
	/// <summary>
	/// Set by Hide from the visibility at that moment. If the reticle was already hidden, Show
	/// leaves it hidden.
	/// </summary>
	private bool m_showAfterUnhidden;
	
	
	public void Start()
	{
		SetActive( false );
	}
	
	public void SetActive( bool value )
	{
		if( gameObject.activeSelf != value )
			gameObject.SetActive( value );
	}
	
	public void Show()
	{
		if( m_showAfterUnhidden == true )
			SetActive( true );
	}
	
	public void Hide()
	{
		m_showAfterUnhidden = gameObject.activeSelf;
		SetActive( false );
	}
	
	public void SetInfo( RedicleInfo newInfo )
	{
		info = newInfo;
		
		info.SetNormalMode( mainImage, crossHairTopImage, crossHairRightImage, crossHairBottomImage, crossHairLeftImage );
		SetSize( 0f );
		
		if( info.hasRedicle )
		{
			SetActive( true );
			// Fades the main image in from alpha 0 over 0.05 seconds.
			iTween.FadeFrom( mainImage.gameObject, 0.0f, 0.05f );
		}
	}
	
	public void SetToRunMode( bool value, float sizeValue = 0f )
	{
		if( value == true )
		{
			info.SetRunMode( mainImage, crossHairTopImage, crossHairRightImage, crossHairBottomImage, crossHairLeftImage );
			
			// Without a run sprite, SetRunMode returns early and leaves the normal sprites in
			// place, so the reticle is hidden instead.
			SetActive( info.hasRunRedicle );
			if( info.hasRunRedicle )
				SetAlpha( info.runRedicleAlpha );
		}
		else if( value == false )
		{
			info.SetNormalMode( mainImage, crossHairTopImage, crossHairRightImage, crossHairBottomImage, crossHairLeftImage );
			// Reapplies sizeDelta and alpha, because SetRunMode overwrote sizeDelta with
			// runRedicleSize.
			SetSize( sizeValue );

			SetActive( info.hasRedicle );
		}
	}
	
	public void SetSize( float scale )
	{
		if( info.hasRedicle )
		{
			// With the default limits (20, 400) and (1, 0.5), scale 0.5 gives a 210 by 210
			// sizeDelta and alpha 0.75. Scale 0 gives 20 and full alpha.
			mainImage.GetComponent<RectTransform>().sizeDelta = Vector2.one * Mathf.Lerp( info.redicleSizeLimits.x, info.redicleSizeLimits.y, scale );
			SetAlpha( Mathf.Lerp( info.redicleAlphaLimits.x, info.redicleAlphaLimits.y, scale ) );
		}
	}
	
	private void SetAlpha( float newAlpha )
	{
		mainImage.SetAlpha( newAlpha );
		crossHairTopImage.SetAlpha( newAlpha );
		crossHairRightImage.SetAlpha( newAlpha );
		crossHairBottomImage.SetAlpha( newAlpha );
		crossHairLeftImage.SetAlpha( newAlpha );
	}


	[Serializable]
	public class CrossHair
	{
		public Sprite top;
		public Sprite right;
		public Sprite bottom;
		public Sprite left;
		
		
		public bool hasCrossHairs
		{
			// True if any one of the four arms has a sprite.
			get { return top != null || right != null || bottom != null || left != null; }
		}
		
		public void Set( Image chTop, Image chRight, Image chBottom, Image chLeft )
		{
			chTop.SetSprite( top );
			chRight.SetSprite( right );
			chBottom.SetSprite( bottom );
			chLeft.SetSprite( left );
		}
	}
		
	[Serializable]
	public class RedicleInfo
	{
		public Sprite mainRedicleSprite;
		public CrossHair crossHairSprite;
		public Sprite runRedicleSprite;
		public float mainRedicleScale = 1f;
		public Vector2 redicleSizeLimits = new Vector2( 20f, 400f );
		public Vector2 redicleAlphaLimits = new Vector2( 1f, 0.5f );
		public float runRedicleSize = 1f;
		public float runRedicleAlpha = 1f;
		
		
		public bool hasRedicle
		{
			// Needs crossHairSprite to be non-null. True with a main sprite, or with any arm
			// sprite.
			get { return mainRedicleSprite != null || crossHairSprite.hasCrossHairs; }
		}
		
		public bool hasRunRedicle
		{
			get { return runRedicleSprite != null; }
		}
		
		
		public void SetNormalMode( Image main, Image chTop, Image chRight, Image chBottom, Image chLeft )
		{
			// mainRedicleScale acts through localScale, on top of the sizeDelta that SetSize sets.
			main.transform.localScale = Vector3.one * mainRedicleScale;
			main.SetSprite( mainRedicleSprite );
			crossHairSprite.Set( chTop, chRight, chBottom, chLeft );
		}
		
		public void SetRunMode( Image main, Image chTop, Image chRight, Image chBottom, Image chLeft )
		{
			if( runRedicleSprite == null )
				return;
			
			// Resets scale to 1 so that runRedicleSize alone decides the on-screen size.
			main.transform.localScale = Vector3.one;
			main.GetComponent<RectTransform>().sizeDelta = Vector2.one * runRedicleSize;
			
			main.SetSprite( runRedicleSprite );
			// Clears the arms so that only the run sprite shows.
			chTop.SetSprite( null );
			chRight.SetSprite( null );
			chBottom.SetSprite( null );
			chLeft.SetSprite( null );
		}
	}
}
