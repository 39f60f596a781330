/*
 * Animates one droplet for WebDropsGame. Init shows it at a position and grows it from zero over
 * dropTime, after which Update turns on gravity and its box collider so it falls. Hitting
 * flowerCollider reports a catch and hitting bottomCollider a miss; either way the drop is hidden
 * and stopped.
 */
using UnityEngine;

public class Drop : MonoBehaviour {

	private float timer;

	public float dropTime;

	public WebDropsGame webDropsGame;

	public bool used;

	public Collider2D bottomCollider;

	public Collider2D flowerCollider;

	// Use this for initialization
	void Start () {
		this.GetComponent<SpriteController>().Alpha = 0f;
	}

	public void Init(Vector3 pos) {
		this.GetComponent<SpriteController>().Alpha = 1f;
		this.transform.position = pos;
		// Init always resets dropTime to 1 second, which overrides any value set in the inspector.
		dropTime = 1f;
		this.transform.localScale = Vector3.zero;
		this.timer = 0f;
		this.used = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!used) return;
		this.timer += Time.deltaTime;
		if (this.timer < dropTime) {
			// Example: with dropTime 1 and timer 0.25, the drop is drawn at a quarter of its size
			// on x and y.
			this.transform.localScale = new Vector3(this.timer / dropTime, this.timer / dropTime, 1f);
			
		} else {
			this.GetComponent<Rigidbody2D>().gravityScale = 1f;
			this.GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	private void OnCollisionEnter2D (Collision2D collision) {
		if(collision.collider == bottomCollider || collision.collider == flowerCollider) {
			this.GetComponent<Rigidbody2D>().gravityScale = 0f;
			this.GetComponent<BoxCollider2D> ().enabled = false;
			this.GetComponent<SpriteController> ().Alpha = 0f;
			// Clearing used makes Update skip this drop until Init reuses it.
			used = false;
			if(collision.collider == flowerCollider) {
				this.webDropsGame.DropCollected ();
			} else {
				webDropsGame.DropMissed ();
			}
		}
	}

}
