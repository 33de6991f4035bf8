/*
 * Shows two splash images one after the other while the MainMenu scene loads in the background,
 * and activates that scene only after both fades finish. Start begins the load with activation
 * held back, and LoadLevel times the fades and then releases activation.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sylania.Extensions.Graphic;

public class SplashScreen : MonoBehaviour {

	public Image splashImageReverb;
	public Image splashImageSylaniaFire;

	AsyncOperation async;

	void Awake () {
		// The images are hidden at once, and CrossFadeAlpha with zero duration applies its zero
		// immediately, so nothing flashes before LoadLevel starts.
		splashImageReverb.SetAlpha(0.0f);
		splashImageSylaniaFire.SetAlpha(0.0f);
		
		splashImageReverb.CrossFadeAlpha(0.0f,0.0f,true);
		splashImageSylaniaFire.CrossFadeAlpha(0.0f,0.0f,true);
	}

	// Use this for initialization
	void Start () {
		async = SceneManager.LoadSceneAsync("MainMenu");
		// Activation is held back so the menu cannot replace the splash before the sequence ends.
		async.allowSceneActivation = false;

		StartCoroutine("LoadLevel");
	}

	IEnumerator LoadLevel(){
		yield return new WaitForSeconds(0.1f);
		splashImageReverb.SetAlpha(1.0f);
		splashImageSylaniaFire.SetAlpha(1.0f);
		
		yield return new WaitForSeconds(0.5f);
		// The first image fades in over 1.5 s, holds, and fades out over 1 s, then the second does
		// the same; the waits add up to 9.1 s.
		splashImageReverb.CrossFadeAlpha(1.0f,1.5f,true);
		yield return new WaitForSeconds(3f);
		splashImageReverb.CrossFadeAlpha(0.0f,1f,true);
		yield return new WaitForSeconds(1.5f);
		splashImageSylaniaFire.CrossFadeAlpha(1.0f,1.5f,true);
		yield return new WaitForSeconds(3f);
		splashImageSylaniaFire.CrossFadeAlpha(0.0f,1f,true);
		yield return new WaitForSeconds(1f);

		while(!async.isDone){
			// With activation held back, progress stops at 0.9 and isDone stays false, so reaching
			// 0.9 is the real exit.
			if(Mathf.Approximately(async.progress,0.9f))
				break;

			yield return null;
		}

		async.allowSceneActivation = true;
		yield break;
	}
}
