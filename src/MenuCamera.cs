using UnityEngine;

public class MenuCamera : MonoBehaviour {
	public Transform targetPosition;
	public float speed = 5.0F;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Each frame covers deltaTime × speed of the remaining gap, so movement eases out.
		transform.position = Vector3.Lerp(transform.position, targetPosition.position, Time.deltaTime * speed);
		transform.rotation = Quaternion.Lerp(transform.rotation, targetPosition.rotation, Time.deltaTime * speed);
	}
}
