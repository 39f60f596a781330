/*
 * Drives a character's idle animations from two persisted flags, replaying one clip every five
 * seconds while the flower is open.
 */
using UnityEngine;
using System.Collections;

public class Chel12 : MonoBehaviour {
	
	public bool pearlCollected;
	public bool flowerOpened;
	
	private Animator animator;
	private void Start ()
	{
		animator = GetComponent <Animator> ();
		pearlCollected = Persistent.Get ("pearlCollected") != string.Empty;
		flowerOpened = Persistent.Get ("flowerOpened") != string.Empty;
		if(flowerOpened)
		{
			// With the flower already opened in a saved game, the parent is shifted by (4.2, -0.7)
			// before the loop starts.
			transform.parent.position += new Vector3 (4.2f, -0.7f, 0);
			StartAnimations ();
		}

	}
	
	public void StartAnimations ()
	{
		pearlCollected = Persistent.Get ("pearlCollected") != string.Empty;
		flowerOpened = Persistent.Get ("flowerOpened") != string.Empty;
		StartCoroutine (PlayAnimations ());
	}
	
	private IEnumerator PlayAnimations ()
	{
		while (true)
		{
			if(flowerOpened)
			{
				if(pearlCollected)
				{
					// Random.Range on ints excludes 10, so 6 to 9 (four in ten) picks the head
					// shake and 0 to 5 picks the hand shake.
					if(Random.Range (0, 10) > 5)
					{
						animator.Play ("chel_12 shakes his head");
					}
					else
					{
						animator.Play ("chel_12 hand shake");
					}
				}
				else
				{
					animator.Play ("chel_12_look_at_flower");
				}
			}
			yield return new WaitForSeconds (5);
		}
	}
}
