using UnityEngine;

// Adjust lifetime via inspector
// Made for destroying particle systems or spark generators that use Mesh Renderers
public class TimedDestroy : MonoBehaviour
{
	public float lifetime = 3f;			//how long until object is destroyed

    void Start()
	{
		//call the DestroyObject method
		Invoke("DestroyObject", lifetime);
	}
	
	//destroy game object
	void DestroyObject()
	{
		// Destroys the whole GameObject, including its children.
		Destroy (gameObject);
	}
}
