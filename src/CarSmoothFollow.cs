using UnityEngine;

/// <summary>
/// Chase camera: eases toward the point distance behind and height above the target, in the
/// target's frame, and turns toward the target's rotation. A larger rotationSnapTime is slower.
/// </summary>
public class CarSmoothFollow : MonoBehaviour {
	public Transform target;
	public float distance = 6.0F;
	public float height = 2.0F;
	public float rotationSnapTime = 0.3F;

	void LateUpdate () {
		float t = Time.deltaTime / rotationSnapTime;
		transform.position = Vector3.Lerp(transform.position, target.position + target.rotation * new Vector3(0, height, -distance), t);
		transform.rotation = Quaternion.Lerp(transform.rotation, target.rotation, t);
	}
}
