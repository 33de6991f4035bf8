/*
 * On entry, disables its trigger, tells the entering object the atmosphere entry has begun, and
 * loads levelToDynamicallyLoad additively. When loading finishes, it tells the object the entry is
 * done.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;

public class PlanetTrigger : MonoBehaviour
{
   public string levelToDynamicallyLoad;
   public Collider trigger;
   public IEnumerator OnTriggerEnter( Collider other )
   {
      // Disabled first so later entries don't start a second load.
      trigger.enabled = false;
      print(other.gameObject.name);
      other.gameObject.BroadcastMessage("BeginEnterAtmosphere");
      AsyncOperation async = SceneManager.LoadSceneAsync( levelToDynamicallyLoad, LoadSceneMode.Additive );
      async.allowSceneActivation = true; 
      yield return async;
      Debug.Log("Loading complete");
      other.gameObject.BroadcastMessage("FinishEnterAtmosphere");
   }
   
}
