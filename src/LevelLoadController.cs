/*
 * Loads WastelandTerrain in place of the current scene whenever anything enters the trigger.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelLoadController : MonoBehaviour
{
   public void OnTriggerEnter( Collider other )
   {
      SceneManager.LoadScene("WastelandTerrain");

   }
}
