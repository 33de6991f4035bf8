/*
 * Records which kind of object this trigger belongs to, with references to a droid, vehicle or
 * other object and an enabled flag.
 */
using UnityEngine;

public class PlayerInteractTrigger : MonoBehaviour
{
   public enum EInteractObjectType
   {
      DROID,
      VEHICLE,
      OTHER
   }

   public EInteractObjectType eInteractObjectType;
   public DroidHealth droid;
   public DatabaseVehicle vehicle;
   public GameObject otherGO;
   public bool isEnabled = true;
}
