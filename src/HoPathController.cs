/*
 * HOTween moves this transform along its HOPath forever, going back and forth and facing along the
 * path. On each update, movedSprite's local position and z rotation follow this transform's
 * displacement and heading. If startFlipNeeded is set, movedSprite's x scale is mirrored once at
 * start, and if finishFlipNeeded is set, it is mirrored again at the end of every leg.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Path;
using Holoville.HOTween.Core;
public class HoPathController : MonoBehaviour {
	
	
	public Transform movedSprite;
	
	public bool startFlipNeeded;
	public bool finishFlipNeeded;
	
	public bool overSide;
	
	public float time;
	
	bool isStartDataSetted = false;
	Vector3 startPosition;
	float startAngle;
	void FollowTween()
	{
		
		
		if( ! isStartDataSetted)
		{
			isStartDataSetted = true;
			// Captured on the first update; after that, movedSprite's local position is this
			// transform's world position minus this value.
			startPosition = transform.position - transform.localPosition;
			startAngle = movedSprite.eulerAngles.z;

		}
		
		if(movedSprite)
		{
			
			movedSprite.localPosition =transform.position - startPosition;
			
			// Heading from the forward vector's x and y, plus the starting angle, plus 180 if
			// startFlipNeeded, minus 180 if overSide. For example, forward (0,1) with startAngle
			// 10 and startFlipNeeded gives 90 + 10 + 180 = 280.
			float currentAngle = Mathf.Atan2(transform.forward.y,transform.forward.x) * Mathf.Rad2Deg + startAngle + (startFlipNeeded?180:0) + (overSide?-180:0);
			
			
			movedSprite.rotation = Quaternion.Euler(0,0,currentAngle);
		}
		
	}
	/// <summary>
	/// Runs at the end of each leg, so a set finishFlipNeeded mirrors the sprite each time the
	/// direction reverses.
	/// </summary>
	void Completed()
	{
		if(movedSprite && finishFlipNeeded)
		{
			movedSprite.localScale = new Vector3( - movedSprite.localScale.x, movedSprite.localScale.y, movedSprite.localScale.z);	
		}
	}
	
	void Start () {
		if(movedSprite && startFlipNeeded)
		{

			movedSprite.localScale = new Vector3( - movedSprite.localScale.x, movedSprite.localScale.y, movedSprite.localScale.z);
		}
		
		
		// Loops(-1) repeats without end, and time is the duration of one leg.
		HOTween.To(transform , time , new TweenParms().
		           Prop("position", GetComponent<HOPath>().MakePlugVector3Path().OrientToPath()).
		           Loops(-1,LoopType.Yoyo).
		           Ease(EaseType.Linear).
		           OnUpdate(FollowTween).
		           OnStepComplete(Completed));
	}
	

	

}
