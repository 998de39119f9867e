/*
 * Spins its RectTransform clockwise at 350 degrees per second.
 */
using UnityEngine;

public class LoadingCircle : MonoBehaviour
{
	RectTransform	rectComponent;
	float rotateSpeed = 350f;

	private void Start() {
		rectComponent = GetComponent< RectTransform >();
	}
	void Update()
	{
		rectComponent.Rotate(0f, 0f, -rotateSpeed * Time.deltaTime);
	}
}
