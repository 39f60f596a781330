using UnityEngine;


/* Animator üzerindeki idle2 durumunu değiştiren class.
 * */
public class ptah1 : MonoBehaviour
{
	private Animator animator;

	// Use this for initialization
	void Awake () 
	{
		animator = GetComponent<Animator>();
	}

	void Start () 
	{

	}
	
	// Update is called once per frame
	void Update () 
	{

	}

	/// <summary>
	/// Any non-zero value turns idle2 on, and 0 turns it off. Needs the Animator cached in Awake.
	/// </summary>
	public void switchToIdle(float idle)
	{
		animator.SetBool("idle2",idle != 0);
	}
}
