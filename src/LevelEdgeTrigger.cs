/*
 * The trigger and collision handlers only test the other object's tags and take no action on any
 * match; OnDrawGizmos draws the attached BoxCollider as a yellow wire box using the object's
 * position, rotation and scale.
 */
using UnityEngine;

public class LevelEdgeTrigger : MonoBehaviour
{
   public void OnTriggerEnter( Collider other )
   {
      if( !other.gameObject.CompareTag("Player") )
         if( other.gameObject.CompareTag("FPSPlayer") )
         {
         }
   }

   public void OnCollisionEnter( Collision col )
   {
      if( !col.gameObject.CompareTag("Player") )
         if( col.gameObject.CompareTag("FPSPlayer") )
         {
         }
   }

   public void OnDrawGizmos()
   {
      BoxCollider box = this.gameObject.GetComponent<BoxCollider>();
      Matrix4x4 rotationMatrix = Matrix4x4.TRS( transform.position, transform.rotation, transform.lossyScale );
      Gizmos.matrix = rotationMatrix;
      Gizmos.color = Color.yellow;
      Gizmos.DrawWireCube( Vector3.zero, box.size );
   }
}
