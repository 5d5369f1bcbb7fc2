/*
 * Has no behaviour, because its Awake and collision callback are both empty.
 */
using UnityEngine;

public class Floor : MonoBehaviour
{
	private GameObject ball;

	void Awake()
	{
	}

	void OnCollisionEnter(Collision collision)
	{
	}
}
