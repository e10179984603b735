using UnityEngine;

public class PortalAnimation : MonoBehaviour {

	public bool isReverse;
	public Transform icon;

	// Update is called once per frame
	void Update () {
	
		// Half a turn per second about Z; isReverse flips the direction.
		icon.Rotate(  (isReverse? Vector3.back : Vector3.forward) *180*Time.deltaTime);
	}
}
