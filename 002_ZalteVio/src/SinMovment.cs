using UnityEngine;

/// <summary>
/// Bobs a floating object up and down on a sine wave around the height it was spawned at; x and z
/// are left to the mover that carries it.
/// </summary>
public class SinMovment : MonoBehaviour
{
	public float Amplitude = 12f;
	public float Speed = 3f;

	float StartY;
	float Timmer;

	public void Init(Vector3 position)
	{
		StartY = position.y;
		Timmer = 0;
	}

	void Update()
	{
		Timmer += Time.deltaTime;
		transform.position = new Vector3(transform.position.x, StartY + Mathf.Sin(Timmer * Speed) * Amplitude, transform.position.z);
	}
}
