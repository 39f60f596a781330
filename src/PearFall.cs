/*
 * Forwards the end of the pear's fall to the Ptic component on ptic_zelenyi.
 */
using UnityEngine;

public class PearFall : MonoBehaviour {

    private Ptic ptic;

	// Use this for initialization
	void Start () {
        ptic = GameObject.Find("ptic_zelenyi").GetComponent<Ptic>();
    }
	
    public void AfterPearFall() {
        ptic.AfterPearFall();
    }

}
