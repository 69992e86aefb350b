using UnityEngine;

/// <summary>
/// Keeps this axle centred between two wheel transforms and tilts it to follow their height
/// difference.
/// </summary>
public class Axel: MonoBehaviour {

public Transform LWheel;
public Transform RWheel;
private float z;
private float heightDif;
private float rot;
private float height = .2F;
   
   void Start(){
   	   z = transform.localPosition.z;
   }
   
   void FixedUpdate () {
   height = (LWheel.localPosition.y + RWheel.localPosition.y)/ 2;
   transform.localPosition = new Vector3(0, height, z);
   
   heightDif = LWheel.localPosition.y - RWheel.localPosition.y;
   
   
   // Each unit of left-minus-right height tilts the axle 9 degrees about the forward axis,
   // raising its left end; 0.1 gives 0.9 degrees.
   transform.localRotation = Quaternion.AngleAxis(-heightDif*9, Vector3.forward) * Quaternion.AngleAxis(90, Vector3.up) * Quaternion.AngleAxis(90 , Vector3.forward);
	}
}
