/*
 * Shows a localised text bubble in front of the UI camera. Show fits the background to the text,
 * places it at a viewport point, sets the timer and dismiss button from the background bounds,
 * plays the on animation and can pause the game. Update counts down a minimum read time and fills
 * the timer, then auto-dismisses or waits for a touch release. ForceDismiss unpauses, returns the
 * object to the pool and fires onDismiss once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class SpeechBubble : MonoBehaviour 
	{
	public Animator animator;
	public AnimationClip onAnimation;
	public AnimationClip offAnimation;

	public Transform scaleNode;
	public Transform bubble;
	public TextMeshPro speechText;
	public StretchyBubbleBackground background;
	public Renderer portraitImage;
	public bool blockInput = true;
	public AudioClip onSound;	
	public AudioClip offSound;	

	float depthFromCamera = 18;

	Camera uiCamera;

	public UIElement dismissButton;

	bool autoDismiss;

	public Renderer timer;
	public bool pauseGame;
	public Action onDismiss;

	/// <summary>
	/// minReadTime counts down in Update, while startMinReadTime keeps Show's starting value for
	/// the timer fill and the timer's visibility.
	/// </summary>
	float minReadTime = 1.0f;
    float startMinReadTime = 1.0f;

	void Awake()
		{
		uiCamera = UIMenuManager.UICamera;
		}

    public void Show(string textId, Vector3 viewportPosition, bool showTag = true, SpeechBubbleTagPosition tagPosition = SpeechBubbleTagPosition.Right, SpeechBubbleTagPosition tagDirection = SpeechBubbleTagPosition.Right, PopupAvatarType avatarType = PopupAvatarType.Default, float minReadTime = 1.0f, bool dismissable = true, bool autoDismiss = false, int portraitAlignment = 1)
    {
        Show(textId, viewportPosition, showTag, tagPosition, tagDirection, Companion.GetCurrentCompanion().GetPopupAvatar(avatarType),
            minReadTime, dismissable, autoDismiss, portraitAlignment);
    }

    public void Show(string textId, Vector3 viewportPosition, bool showTag, SpeechBubbleTagPosition tagPosition, SpeechBubbleTagPosition tagDirection, Material portraitMaterial, float minReadTime = 1.0f, bool dismissable = true, bool autoDismiss = false, int portraitAlignment = 1)
        {
		speechText.gameObject.SetActive(textId != "");
        speechText.text = LocalisationManager.GetLocalisedString(textId);
        speechText.ForceMeshUpdate();

        viewportPosition.z = depthFromCamera;
		Vector3 worldPos = uiCamera.ViewportToWorldPoint(viewportPosition);

		background.speechBubbleTag = showTag;
		background.speechBubbleTagPosition = tagPosition;
		background.speechBubbleTagDirection = tagDirection;
		background.MakeBubbleFitContent();

        viewportPosition.z = depthFromCamera;



        if (portraitImage == null)
				GenericPopup.CenterPopup(gameObject, background, null, portraitAlignment, null);
			else
				GenericPopup.CenterPopup(gameObject, background, portraitImage.transform.parent.gameObject, portraitAlignment, null);


		transform.position = worldPos;
		scaleNode.localPosition = Vector3.zero;

		if (background.speechBubbleTagRenderer != null && background.speechBubbleTag)
			bubble.localPosition = bubble.transform.position - background.speechBubbleTagRenderer.transform.position;
		else
			bubble.localPosition = bubble.transform.position - background.transform.position;

		if (timer != null)
			{
			// Offsets the timer from the background's position by its half-size with y flipped;
			// extents of (2,1,0) put it 2 right and 1 down.
			Vector3 trans = background.MeshFilter.GetComponent<Renderer>().bounds.extents;
			trans.y *= -1;
			timer.transform.position = background.transform.position + trans;
			}

		if (dismissButton != null)
			{
			// Unlike the timer, the button is placed from the bounds centre and 1.5 half-heights
			// down; extents (2,1,0) around centre (0,0,0) give (2,-1.5,0).
			Bounds b = background.MeshFilter.GetComponent<Renderer>().bounds;
			Vector3 off = b.extents;
			off.y *= -1.5f;
			off += b.center;
			dismissButton.transform.position = off;
			dismissButton.gameObject.SetActive(dismissable);
			}

		transform.forward = (bubble.position - uiCamera.transform.position).normalized;
		scaleNode.localScale = Vector3.zero;
		if (portraitImage != null)
			if (portraitMaterial != null)
				portraitImage.material = portraitMaterial;

		Dismissed = false;
        animator.Play(onAnimation.name);

        // With a timer, a positive read time gets 1.25 s more, so 1 s becomes 2.25 s, and
        // startMinReadTime stores the longer value.
        if (minReadTime > 0 && timer != null)
            minReadTime += 0.25f * 5f;

        this.minReadTime = minReadTime;
		startMinReadTime = minReadTime;
        Dismissable = dismissable;

		SoundEffectManager.PlayUISound(onSound);

		this.autoDismiss = autoDismiss;
		// The paused flag keeps a repeated Show from pausing twice; ForceDismiss or OnDestroy
		// undoes the pause once.
		if (pauseGame && !paused)
			{
			paused = true;
			TimeController.PauseStatic(true);
			}

		if (timer != null)
			timer.enabled = (startMinReadTime > 0 && Dismissable);
        }

	public bool Dismissable { get; set; }

	public bool Dismissed { get; set; }

	// Update is called once per frame
	void Update() 
		{
        // A bubble that is neither dismissable nor auto-dismissing does nothing here and stays
        // until ForceDismiss runs.
        if (!Dismissable && !autoDismiss)
			return;
			
		List<InputData> inputData = InputManager.inputData;
		bool endReadTime = false;
		if (!Dismissed)
			{
			minReadTime -= TimeController.largestDeltaTime;

			if (timer != null)
				{
				// Percent goes from 0 at the start value to 1 at -0.25 s. With a start of 2.25 and
				// 1.0 left, percent is 0.5 and the offset is 0.4.
				float percent = Mathf.InverseLerp(startMinReadTime, -0.25f, minReadTime);
				timer.sharedMaterial.SetTextureOffset("_MainTex",new Vector2(Mathf.Lerp(0.3f,0.5f,percent),0));
				}

			if (minReadTime <= 0)
				{
				if (autoDismiss)
					endReadTime = true;
				else
					{
					// After the read time, each unprocessed touch release is claimed, but it
					// dismisses only when there is no dismissButton.
					if (Dismissable && blockInput)
						for (int i = 0;i < inputData.Count;i++)
							{
							if (inputData[i].processed)
								continue;

							if (inputData[i].phase == TouchPhase.Ended)
								{
								inputData[i].processed = true;
								if (dismissButton == null)
									endReadTime = true;
								}
							}
					}
				}
			}

		// While blocking input, every input this frame is marked processed, so later consumers
		// that check the flag skip it.
		if (Dismissable && blockInput)
			for (int i = 0;i < inputData.Count;i++)
				{
				inputData[i].processed = true;
				}

		if (endReadTime)
			ForceDismiss();
		}

	/// <summary>
	/// At level end the bubble is removed at once, with no off animation, sound or delay, but it
	/// still unpauses and runs onDismiss.
	/// </summary>
	void OnEndOfLevelAutoPool()
		{
		ForceDismiss(true);
		}

	void OnDestroy()
		{
		if (pauseGame && paused)
			{
			paused = false;
			TimeController.UnpauseStatic(true);
			}
		}

	bool paused = false;

	// immeditately destroy the speech bubble and play the off animation
	public void ForceDismiss(bool instant = false)
		{
		// The Dismissed guard makes repeat calls do nothing, so the unpause and onDismiss happen
		// once per Show.
		if (Dismissed == true)
			return;

		if (pauseGame && paused)
			{
			paused = false;
			TimeController.UnpauseStatic(true);
			}
			 
		Dismissed = true;
		if (instant)
			ObjectPoolManager.DestroyPooled(this.gameObject);
		else
			{
			animator.Play(offAnimation.name);
			ObjectPoolManager.DestroyPooled(this.gameObject, offAnimation.length, true);
			SoundEffectManager.PlayUISound(offSound);
			}

		if (onDismiss != null)
			onDismiss();
		onDismiss = null;
		}			

	/// <summary>
	/// Dismisses only once the bubble is dismissable and its read time has run out.
	/// </summary>
	public void Dismiss()
		{
		if (Dismissable && minReadTime <= 0)
			ForceDismiss();
		}
	}
