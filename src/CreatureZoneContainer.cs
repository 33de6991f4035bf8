/*
 * A component with no fields or methods; it adds nothing but its presence.
 */
using UnityEngine;

public class CreatureZoneContainer : MonoBehaviour
{

}
