/*
 * Draws a progress bar from two nine-slice meshes. SetProgress clamps a fraction, sizes the
 * background to width by height, sizes the fill by the fraction inside the border, and writes a
 * localised counter. In edit mode, Update previews testPercent.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ProgressBar : MonoBehaviour {

	public TextMesh text;

	public float width = 10;
	public float height = 2.5f;
	public float boarderWidth = 1;

	public string counterString = "ID_PROGRESS_COUNTER";
	public Mesh9Slice fill;
	public Mesh9Slice background;
	float percent;
	/// <summary>
	/// Divisor for integer progress, so 2500 of the default 10000 becomes 0.25.
	/// </summary>
	int fillTotal = 10000;

	[Range(0, 1)]
	public float testPercent;

	public void SetTotal(int newTotal, int progress = 0)
	{
		fillTotal = newTotal;
		// The float cast avoids integer division, which would give 0 for any progress below the
		// total.
		SetProgress (progress / (float)fillTotal);
	}

	public void SetProgress(int progress)
	{
		SetProgress(progress / (float)fillTotal);
	}

	public void SetProgress( float percentCompete )
	{
		percentCompete = Mathf.Clamp(percentCompete, 0, 1);
		percent = percentCompete;

		Vector3 backgroundCenter = background.bounds.center;
		Vector3 backgroundExtents = background.bounds.extents;
		
		backgroundExtents.x = width*0.5f;
		backgroundExtents.y = height*0.5f;
		
		if(percent == 0)
		{
			fill.gameObject.SetActive(false);
		}
		else
		{
			fill.gameObject.SetActive(true);
		}
		
		background.bounds.center=backgroundCenter;
		background.bounds.extents=backgroundExtents;
		
		background.SetVerticies();
		
		Vector3 fillCenter = backgroundCenter;
		
		// The fill centre sits on the inner left edge: width 10 and border 1 give x = -4.
		fillCenter.x = boarderWidth - width*0.5f;
		
		Vector3 extents = backgroundExtents;
		
		extents.x-=boarderWidth;
		extents.y-=boarderWidth;
		// Half-width shrinks by the border, then scales: (5 - 1) * 0.5 = 2.
		extents.x *= percent;
		
		fill.bounds.center = fillCenter;
		fill.bounds.extents = extents;
		fill.SetVerticies();

		if(text != null)
		{
			// Rounds up, so 0.25001 of 10000 shows as 2,501.
			string currentString = Mathf.CeilToInt(percent*fillTotal).ToString("#,##0");
			string totalString = fillTotal.ToString("#,##0");
			
			text.text = LocalisationManager.InsertValueString(LocalisationManager.GetLocalisedString(counterString), currentString, totalString);
		}
	}

	void Update()
	{
		// Runs only outside play mode, so it never overrides progress set at runtime.
		if( Application.isEditor && !Application.isPlaying )
		{
			testPercent = Mathf.Clamp(testPercent, 0, 1);
			SetProgress(testPercent);
		}
	}

}
