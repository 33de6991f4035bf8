/*
 * Pressing hotkeyTime toggles slow motion; each frame Time.timeScale is set to slowTime (0.3 by
 * default) or 1.
 */
using UnityEngine;


namespace EVP
{
	/// <summary>
	/// Scene tools.
	/// 
	/// <para>Toggle slow time with T</para>
	/// </summary>
	public class SceneTools : MonoBehaviour
	{

		public bool slowTimeMode = false;
		public float slowTime = 0.3f;

		public KeyCode hotkeyReset = KeyCode.R;
		public KeyCode hotkeyTime = KeyCode.T;

		void Start()
		{
		
		}

		void Update()
		{
			if (Input.GetKeyDown(hotkeyTime))
				slowTimeMode = !slowTimeMode;

			// Written every frame, so a timeScale set elsewhere is replaced on the next frame.
			Time.timeScale = slowTimeMode ? slowTime : 1f;
		}
	}
}
