/*
 * Scrolls the texture offset of one material on the renderer only while it is visible: Awake
 * disables the component and the visibility callbacks switch it on and off.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class ScrollUVs : MonoBehaviour {
	public int materialID;
	public float scrollSpeedX = 0.5f;
	public float scrollSpeedY = 0.5f;
	public float updateRate = 0.05f;

	private float offsetX;
	private float offsetY;

	private float nextUpdate;
	private float currentTime;
	
	public TextureType Type = TextureType._MainTex;

	private Material[] materials;
	
	public void Awake()
	{
		this.enabled = false;
	}

	public void Update()
	{
		if (Time.time > nextUpdate)
		{
			currentTime = Time.time;
			nextUpdate = currentTime + updateRate;
			// The offset comes from absolute time wrapped into 0..1, e.g. time 3.2 at speed 0.5
			// gives 0.6, so time spent disabled does not shift the scroll.
			offsetX = Mathf.Repeat(currentTime * scrollSpeedX, 1);
			offsetY = Mathf.Repeat(currentTime * scrollSpeedY, 1);
			GetComponent<Renderer>().materials[materialID].SetTextureOffset(string.Empty + Type, new Vector2(offsetX,offsetY));
			
		}
	}
	
	public void OnBecameVisible(){
		this.enabled = true;
	}
	
	public void OnBecameInvisible(){
		this.enabled = false;
	}
}
