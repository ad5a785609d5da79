/*
 * Jitters the camera around the position it had when enabled, for shakeDuration seconds, then
 * holds it at that position.
 */
using UnityEngine;

public class CameraShake : MonoBehaviour {

	public Transform camTransform;
	public float shakeDuration;
	public float shakeAmount = 0.7f;
	public float decreaseFactor = 1;
	
	Vector3 originalPos;

	void Awake()
	{
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}

	void OnEnable()
	{
		// The rest position is captured on every enable, so GUIManager.playerDied enabling this
		// shakes around the current spot.
		originalPos = camTransform.localPosition;
	}

	void Update()
	{
		if (shakeDuration > 0)
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;

			// With decreaseFactor 1, a duration of 1 lasts one second.
			shakeDuration -= Time.deltaTime * decreaseFactor;
		}
		else
		{
			shakeDuration = 0f;
			camTransform.localPosition = originalPos;
		}
	}
}
