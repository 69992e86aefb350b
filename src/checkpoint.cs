using UnityEngine;

/// <summary>
/// Marks a checkpoint trigger; MCar.OnTriggerEnter counts only colliders that carry it.
/// </summary>
public class checkpoint : MonoBehaviour {
}
