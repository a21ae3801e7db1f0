/*
 * Plays a sprite animation, with an optional clip, whenever the score is a multiple of toRun,
 * looping it a random number of times.
 */
using UnityEngine;

public class ZegarHandlerCycleAnimation : ZegarHandler {
	public PackedSprite sprite;
	public int animationIndex;
	public bool deactivateOnStart;
	public AudioClip clp;
	protected AudioSource src;
	public int minAnims = 2;
	public int maxAnims = 5;
	public int toRun = 4;
	
	public override void init () {
		base.init();
		if(deactivateOnStart){
			sprite.gameObject.SetActive(false);
		}
		src = GetComponent<AudioSource>();
	}

	public override void handleScore(int score){
		if(score % toRun == 0){

			if(!sprite.gameObject.activeInHierarchy)
			{
				sprite.gameObject.SetActive(true);
			}

			// Loops run from minAnims up to maxAnims, the top only when Random.value is exactly 1.
			// A score of 0 also triggers.
			int numOfAnims = (int)(Random.value*(maxAnims - minAnims) + minAnims);
			sprite.textureAnimations[animationIndex].loopCycles = numOfAnims;
			sprite.PlayAnim(animationIndex);
			if(clp != null && src != null){
				src.clip = clp;
				src.Play();
			}
		}
		
	}
}
