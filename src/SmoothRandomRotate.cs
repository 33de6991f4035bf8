using UnityEngine;

public class SmoothRandomRotate : MonoBehaviour {
	private float seed;
	private Vector3 rotateSpeed;
	private Rigidbody rigid;
	public float strength = 1.0f;
	private float friction = 0.99f;

	private void Start()
	{
		seed = Random.Range(0f, 100f);
		rigid = GetComponent<Rigidbody>();		
	}

	private float SmoothRand(float y)
	{
		// Perlin noise remapped from 0..1 to -1..1; the seed keeps instances out of step.
		return Mathf.PerlinNoise(Time.time + seed, y) * 2 - 1;
	}

	private void Update()
	{
		rotateSpeed += new Vector3(SmoothRand(0), SmoothRand(1), SmoothRand(2)) * strength * Time.deltaTime * 3;
		// Decays speed by 1% each frame so accumulated noise does not grow without bound.
		rotateSpeed *= friction;

		if (rigid == null)
		{
			transform.Rotate(rotateSpeed);
		}
	}

	private void FixedUpdate()
	{
		if (rigid != null)
		{
			// Rigidbodies are driven in physics steps; the accumulated speed is applied as a
			// rotation relative to the current orientation.
			rigid.MoveRotation(rigid.rotation * Quaternion.Euler(rotateSpeed));
		}
	}
}
