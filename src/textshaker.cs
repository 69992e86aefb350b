using System;
using UnityEngine;

public class textshaker : MonoBehaviour
{
	private void Start()
	{
		this.sx = base.transform.localScale.x;
		this.sy = base.transform.localScale.y;
		this.sz = base.transform.localScale.z;
	}

	private void Update()
	{
		float angle = UnityEngine.Random.Range(-this.shakeAmount, this.shakeAmount);
		// Rotation accumulates each frame, so the tilt drifts as a random walk rather than
		// returning to zero; at shakeAmount 10 each frame adds under 10 degrees per second.
		base.transform.Rotate(new Vector3(0f, 0f, angle * Time.deltaTime));
		// Pulse adds ±1/scaleAmount to the starting scale: 8 gives ±0.125; zero divides to
		// infinity. Z keeps its starting scale.
		base.transform.localScale = new Vector3(this.sx + (Mathf.Sin(Time.time * 4f + this.scaleOffset) / this.scaleAmount), this.sy + (Mathf.Sin(Time.time * 4f + this.scaleOffset) / this.scaleAmount), this.sz);
	}

	private float sx;

	private float sy;

	private float sz;

	public float scaleOffset;

	public float shakeAmount = 10f;

	public float scaleAmount = 8f;
}
