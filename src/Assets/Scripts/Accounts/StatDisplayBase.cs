/*
 * Shows a stat counter's value through subclasses. Awake looks up the counter for displayStat,
 * unless it is None, and then runs the Initialise hook. OnEnable subscribes UpdateText to the
 * counter's change, reset and load events and pushes the current value through SetText. Subclasses
 * draw the value in the three-value UpdateText and then call OnDisplayChanged to pass it on to
 * onDisplayChanged listeners.
 */
using UnityEngine;

public class StatDisplayBase : MonoBehaviour 
{
	StatCounter statCounter;
	public StatID displayStat;

	/// <summary>
	/// The arguments are the shown value, the blend start value and the blend target, and they are
	/// equal when nothing is changing.
	/// </summary>
	public System.Action<float, float, float> onDisplayChanged;

	public StatCounter StatCounter
	{
		get { return statCounter;  }
	}

	void Awake()
	{
		if (displayStat != StatID.None)
			statCounter = StatCounter.GetStatCounter(displayStat);

		// Initialise.
		Initialise();
	}

	void Start()
	{
		if (onDisplayChanged != null && statCounter != null)
			onDisplayChanged(statCounter.FloatValue, statCounter.FloatValue, statCounter.FloatValue);
	}

	void OnEnable()
	{
		// Without a counter nothing is subscribed, and OnDisable makes the same check so that
		// unsubscription stays matched.
		if (StatCounter == null)
			return;

		// Watch for stat changes.
		this.StatCounter.onChanged += UpdateText;
		this.StatCounter.onReset += UpdateText;
		this.StatCounter.onLoad += UpdateText;

		// Set initial text to actual value.
		SetText(this.StatCounter.FloatValue);
	}
	
	void OnDisable()
	{
		if (StatCounter == null)
			return;

		this.StatCounter.onChanged -= UpdateText;
		this.StatCounter.onReset -= UpdateText;
		this.StatCounter.onLoad -= UpdateText;
	}

	public void OnDisplayChanged(float newValue, float previous, float target)
	{
		if (onDisplayChanged != null)
			onDisplayChanged(newValue, previous, target);
	}

	virtual public void Initialise()
	{

	}

	virtual public void UpdateText(StatCounter statCounter, float oldValue, float newValue)
	{

	}

	virtual public void UpdateText(float newValue, float previous, float target)
	{

	}

	virtual public void SetText(float newValue)
	{
		// Passing the same value three times means no blend: start, current and target all agree.
		UpdateText(newValue, newValue, newValue);
	}
}
