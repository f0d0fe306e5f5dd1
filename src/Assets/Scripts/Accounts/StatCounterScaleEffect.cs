using UnityEngine;

public class StatCounterScaleEffect : MonoBehaviour 
{
	float lastChangedTime = -1000;
	public ProxyCurve scaleCurve;
	public AnimationCurve localCurve;
	StatDisplayBase display;

	public bool realTime;

	float time
	{
		get
		{
			if (realTime)
				return Time.realtimeSinceStartup;
			else
				return Time.time;
		}
	}

	int oldValue = 0;

	// Use this for initialization
	void Start ()
	{
		display = GetComponent<StatDisplayBase>();
		display.onDisplayChanged += OnDisplayChanged;
	}
	
	// Update is called once per frame
	void Update ()
	{
		float finalScale = 1.0f + localCurve.Evaluate(time - lastChangedTime);

		if (scaleCurve != null)
			finalScale *= 1.0f + scaleCurve.curve.Evaluate(time - lastChangedTime);

		transform.localScale = finalScale * Vector3.one;
	}	

	// Stat display updates can happen while blending, so the scaling is only triggered
	// when the displayed whole number increases.
	private void OnDisplayChanged(float newValue, float previousValue, float targetValue)
	{
		if (previousValue == targetValue)
			return;

		if (Mathf.FloorToInt(newValue) > oldValue)
		{
			if (time - lastChangedTime > 0.05f)
				lastChangedTime = time;
		}		

		oldValue = Mathf.FloorToInt(newValue);
	}
}
