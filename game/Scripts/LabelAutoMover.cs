/*
 * Scrolls its object along translationVector at unitsPerSecond and reports isDone once it has
 * moved farther than the label's height plus five line spans.
 */
using UnityEngine;

public class LabelAutoMover : MonoBehaviour {
	public Vector3 translationVector;
	private Vector3 translationVectorN;
	public float unitsPerSecond;
	
	private Vector3 originalPos;
    public SpriteText label;
	
	private bool done;
	public bool isDone{
		get{ return done; }
	}
	
	void Awake(){
		translationVectorN = translationVector.normalized * unitsPerSecond;
		originalPos = transform.localPosition;
		done = false;
	}
	
	void Update(){
		if ( done )
			return;
		if ( Vector3.Distance(transform.localPosition, originalPos) > (label.TopLeft.y-label.BottomRight.y)+(label.LineSpan*5) )
			done = true;
		// Still moves on the frame that done is set.
		transform.position += translationVectorN * Time.deltaTime;
	}
}
