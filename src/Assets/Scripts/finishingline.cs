/*
 * Saves the position and rotation of each assigned card when the msystem on the same GameObject
 * raises its warmup event. Puts the cards back to those saved poses when it raises its reset
 * event, so a run starts again from the same layout.
 */
using UnityEngine;

public class finishingline : MonoBehaviour {
	private msystem M;
	private bool run;
	public GameObject [] cards;
	private Vector3 []cardsposition=new Vector3[4];
	private Quaternion []cardsrotation=new Quaternion[4];
	private void is_externwarmup() {
		for(int n=0;n<cards.Length;n++) {
			if(cards[n]) {
				cardsposition[n]=new Vector3(cards[n].transform.position.x,
					cards[n].transform.position.y,
					cards[n].transform.position.z);
				cardsrotation[n]=new Quaternion(cards[n].transform.rotation.x,
					cards[n].transform.rotation.y,
					cards[n].transform.rotation.z,
					cards[n].transform.rotation.w);
			}
		}
	}
	private void is_externreset() {
		for(int n=0;n<cards.Length;n++) {
			if(cards[n]) {
				cards[n].transform.position=new Vector3(cardsposition[n].x,
					cardsposition[n].y,
					cardsposition[n].z);
				cards[n].transform.rotation=new Quaternion(cardsrotation[n].x,
					cardsrotation[n].y,
					cardsrotation[n].z,
					cardsrotation[n].w);
			}
		}
	}
	// Use this for initialization
	void Start () {
		// Resizes the pose arrays to cards.Length so the indexes line up for any number of cards,
		// not only four.
		cardsposition=new Vector3[cards.Length];
		cardsrotation=new Quaternion[cards.Length];
		M=gameObject.GetComponent<msystem>();
		if(M) {
			M.externwarmupeevent += is_externwarmup;
			M.externreset+=is_externreset;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}

}
