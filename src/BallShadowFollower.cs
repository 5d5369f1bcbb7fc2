/*
 * Keeps a shadow flat on the floor under the target at height 0.05, scaling the target's X and Y
 * scale by 1/height with a floor of 0.5. For example, a ball at y=4 gets 0.25, which is raised to
 * 0.5, while y=0.5 doubles the shadow.
 */
using UnityEngine;

public class BallShadowFollower : MonoBehaviour
{
	public GameObject target;

	private Vector3 pos = new Vector3();
	private Vector3 targetScale;
	private Vector3 scaleFactor = new Vector3(1.333f, 1.333f, 1);

	private float scaleY;

	private Color hideColor = new Color(0, 0, 0, 0);
	private Color showColor = new Color(0, 0, 0, 0.8f);

	void LateUpdate()
	{
		targetScale = target.transform.localScale;
		scaleY = 1 / target.transform.position.y;
		if (scaleY <= 0.5f)
			scaleY = 0.5f;
		scaleFactor.x = scaleY;
		scaleFactor.y = scaleY;
		targetScale.Scale (scaleFactor);
		pos.Set (target.transform.position.x, 0.05f, target.transform.position.z);
		transform.position = pos;
		transform.localScale = targetScale;
	}
}
