/*
 * Starts a scene transition when the local player leaves this trigger on the side its up axis
 * points to. The target name is built from the current Photon room name plus a suffix chosen by
 * eTriggerType. It goes to God.Me.BeginTransition along with a fixed debug scene name for that
 * type.
 */
using UnityEngine;

public class LevelManagerTrigger : MonoBehaviour
{
   private const string SURFACE_SCENE  = "Debug_PlanetSurface";
   private const string LOWORBIT_SCENE = "Debug_LowOrbit_Obdenia";
   private const string SPACE_SCENE    = "Debug_Space";

	public enum ETriggerType
	{
		TOSURFACE,
      TOLOWORBIT,
      TOSPACE
	}

	public ETriggerType eTriggerType;
	
   private void OnTriggerExit(Collider other)
   {
      if( other.CompareTag("Player") && other.gameObject.layer == LayerMask.NameToLayer( "LocalPlayer" ) )
      {
         Vector3 dir = other.transform.position - this.transform.position; 
         // A positive dot means the player left on the up side; leaving the other way does
         // nothing.
         if( Vector3.Dot( this.transform.up, dir ) > 0.0f )
         {
            //what is the default scene?
            string[] splitName = PhotonNetwork.room.name.Split('_');
            string sceneName = splitName[0];
            // Drops the last underscore-separated part of the room name: "A_B_C" becomes "A_B",
            // and TOSURFACE then makes "A_B_Surface". A name with no underscore is kept whole.
            for( int i = 1; i < splitName.Length - 1; ++i )
               sceneName += "_" + splitName[i];

            string newName = string.Empty;

            switch( eTriggerType )
            {
               case ETriggerType.TOSURFACE:
                  sceneName += "_Surface";
                  newName = SURFACE_SCENE;
                  break;

               case ETriggerType.TOLOWORBIT:
                  sceneName += "_LowOrbit";
                  newName = LOWORBIT_SCENE;
                  break;

               case ETriggerType.TOSPACE:
                  sceneName += "_System";
                  newName = SPACE_SCENE;
                  break;
            }

            
            God.Me.BeginTransition(sceneName,newName);
         }
      }
   }
}
