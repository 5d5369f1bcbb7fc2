/*
 * Shows an average frame rate in a UI Text, recomputed every updateInterval seconds and colored
 * red below 10, yellow below 30, black otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSCounter : MonoBehaviour
{
	public float updateInterval = 0.5f;
	public Text FPSText;
	private float accum;
	private int frames;
	private float timeleft;

	void Start()
	{
		if (!FPSText)
		{
			Debug.Log("FPSCounter needs a Text component!");
			// Disabling the component stops Update, so the missing Text is never written to.
			enabled = false;
			return;
		}
		timeleft = updateInterval;
	}

	void Update()
	{
		// While paused (timeScale 0) no time passes and timeScale / deltaTime would be 0 / 0.
		if (Time.deltaTime == 0)
			return;
		timeleft -= Time.deltaTime;
		// Adds this frame's rate scaled by timeScale, e.g. deltaTime 0.02 at timeScale 1 adds 50.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		
		if (timeleft <= 0.0)
		{
			// Average of the per-frame rates, e.g. 25 frames each adding 50 gives 1250 / 25 = 50.
			float fps = accum / frames;
			FPSText.text = System.String.Format("{0:F2} FPS",fps);

			if(fps < 10)
				FPSText.color = Color.red;
			else if(fps < 30)
				FPSText.color = Color.yellow;
			else
				FPSText.color = Color.black;
			
			timeleft = updateInterval;
			accum = 0.0F;
			frames = 0;
		}
	}
}
