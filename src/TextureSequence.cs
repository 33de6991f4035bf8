using UnityEngine;

public class TextureSequence : MonoBehaviour {

	public Texture2D[] TextureArray;
	public float Speed = 0.075f;//changes applied every x seconds
	public bool Randomize;
	
	private float nextImageTime;//Next time to swap images
	private int index;
	private int oldIndex;

	public void Start(){
		nextImageTime = 0;
		index = Random.Range(0, TextureArray.Length);
	}

	public void Update(){
		
		if(Time.time > nextImageTime){
			nextImageTime = Time.time + Speed;
			
			if(Randomize){
				index = Random.Range(0, TextureArray.Length);
			}else{
				index++;//update index if not randomizing
				if(index > TextureArray.Length - 1){//if at end, goto beginning
					index = 0;
				}
			}
			// Prevents a repeated frame, which random picks can give; with one texture the index
			// stays 0.
			if(index == oldIndex){//don't show the same frame twice in succession
				index ++;
				if(index > TextureArray.Length - 1){//if at end, goto beginning
					index = 0;
				}
			}
			
			GetComponent<Renderer>().material.mainTexture = TextureArray[index];//set the texture
			
			oldIndex = index;
		}
		
		
	}
}
