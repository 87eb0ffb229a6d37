/*
 * Animates a row of star sprites toward a target score. Update moves the shown value by stepValue
 * each frame, and RefreshProgress maps that value onto each star's clip factor using the per-star
 * thresholds in positions. In normal mode, stars fill and the completed ones are counted so later
 * passes skip them. In inverted mode, stars switch from shown to hidden and the hidden ones are
 * counted. Each star that completes or hides spawns its particle effect at the star's position.
 */
using UnityEngine;

public class ProgressStars : MonoBehaviour {

	public System.Collections.Generic.List<OTClipSprite> stars;
	public int stepValue=7;
	
	public float maxUncompletedProgress=0.75f;


	/// <summary>
	/// Indexed in step with stars, so it needs at least as many entries as there are stars.
	/// </summary>
	protected  System.Collections.Generic.List<int> positions=new System.Collections.Generic.List<int>();

	public void SetPositions(System.Collections.Generic.List<int> pos){
		positions = pos;
		RefreshProgress();
	}

	bool inverted;
	public bool Inverted{
		get{return inverted;}
		set{inverted=value;}
	}

	protected int currValue;
	protected int targetValue;
	protected int additionalValue;
	protected int compleatedStars;
	public ParticleSystem compleatedStarsEffect;
	public float compleatedStarsEffectDepth;
	
	protected int hidedStars;
	public ParticleSystem hidedStarsEffect;
	public float hidedStarsEffectDepth;
	
	void Awake(){
		ToDefault();
	}
	public void ToDefault(){
		currValue=0;
		targetValue=0;
		additionalValue=0;
		compleatedStars =0;
		hidedStars=0;
	}
	public void SetValue(int value, int additional){
		targetValue = value;
		additionalValue= additional;
		RefreshProgress();
	}

	protected void RefreshProgress(){
		int count= stars.Count;

		if (Inverted) {
			for (int i=0; i<(count-hidedStars); i++) {
				int currPos=positions[i];
				int nextPos= i==count-1 ? 0: positions[i+1];
				int deltaPos= currPos-nextPos;
				if (i==0) deltaPos+=additionalValue;
				
				int starIntProgress= currValue-nextPos;
				float starProgress=  starIntProgress>deltaPos ? 0 : 1;
				var star= stars[i];
				star.clipFactor= starProgress;
				var transf= star.Transform;
				if (starProgress<=0) {
					hidedStars++;
					Singleton<SpecialEffectsHelper>.Instance.instantiateParticle(hidedStarsEffect,transf.position,hidedStarsEffectDepth);
				}
			}
		}else {
			// Starting at compleatedStars skips stars already filled, so each completion effect
			// fires once and filled stars stay full.
			for (int i=compleatedStars;i<count;i++){
				int currPos=positions[i];
				int prevPos= i==0 ? 0: positions[i-1];
				
				int deltaPos= currPos-prevPos;

				int starIntProgress= currValue-prevPos;
				float starProgress=  starIntProgress>=deltaPos ? 1 : starIntProgress<0 ? 0 : (float)starIntProgress/deltaPos;
				if (starProgress<1) starProgress*=maxUncompletedProgress;
				var star= stars[i];
				star.clipFactor= starProgress;

				var transf= star.Transform;
				if (starProgress>=1) {
					compleatedStars++;
					Singleton<SpecialEffectsHelper>.Instance.instantiateParticle(compleatedStarsEffect,transf.position ,compleatedStarsEffectDepth);
				}
			}
		}
	}
	void Update(){
		if (targetValue!=currValue) {
			// Moves by stepValue and snaps to the target, so the value never overshoots. For
			// example, 10 toward 12 with step 7 ends at 12.
			if (currValue<targetValue) {currValue+=stepValue;
				if (currValue>targetValue) {currValue=targetValue;}
			}
			if (currValue>targetValue) {currValue-=stepValue;
				if (currValue<targetValue) {currValue=targetValue;}
			}
			RefreshProgress();
		}

	}
}
