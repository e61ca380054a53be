/*
 * Spins its object about Vector3.back at speed degrees per second.
 */
using UnityEngine;

public class CRate : MonoBehaviour
{
	public float speed = 2.0f;
	
	void Update()
	{
		this.transform.Rotate(Vector3.back, speed * Time.deltaTime);
	}
}
