using UnityEngine;

public class HiveManager : MonoBehaviour 
{
}
