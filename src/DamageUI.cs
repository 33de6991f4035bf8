/*
 * Floating damage text that launches in a random direction near straight up, falls under its own
 * gravity and fades out over lifeTime seconds, then destroys itself. Initialize sets the text,
 * color and launch velocity; without it the text starts at rest and only falls.
 */
using UnityEngine;
using UnityEngine.UI;
using Utilities;

public class DamageUI : WorldSpaceUI
{
	private float m_startTime;
	public Text textDamage;
	public float initialMoveSpeed 	     = 10f;
	public float gravity 			     = 5f;
	private Vector3 moveVelocity         = Vector3.zero;
	public float lifeTime 			     = 2f;

	//-------------------------------------
	void Start()
	{
		m_startTime = Time.time;
	}

	//-------------------------------------
	void Update()
	{
		moveVelocity -= Vector3.up * gravity * Time.deltaTime;
		targetPosition += moveVelocity * Time.deltaTime;

		// Example: with lifeTime 2 and 1 second elapsed, t is 0.5 and alpha is 0.5.
		float t = Mathf.Clamp01((Time.time-m_startTime)/lifeTime);

		textDamage.SetAlpha(1f-t);

		if (t >= 1f)
		{
			Destroy(gameObject);
		}
	}

	//-------------------------------------
	public void Initialize(string msg, Color color, float speedMod, float gravityMod)
	{
		textDamage.text = msg;
		textDamage.color = color;

		// The modifiers multiply the current values, so calling Initialize twice compounds them.
		initialMoveSpeed *= speedMod;
		gravity *= gravityMod;

		// Up is rotated 5 to 25 degrees toward a direction from Helpers.RandomOnUnitCircle, then
		// scaled by the launch speed.
		moveVelocity = (Vector3.RotateTowards(Vector3.up, Helpers.RandomOnUnitCircle(), Random.Range(5f,25f)*Mathf.Deg2Rad, 0) * initialMoveSpeed);
	}
}
