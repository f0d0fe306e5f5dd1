/*
 * Ties an Invoker to this object's lifetime: Awake registers for the post-load message that
 * initialises it, OnDestroy unregisters, and both Fire methods forward a debug flag.
 */
using UnityEngine;

public class InvokerComponent : MonoBehaviour
{
	public Invoker invoker;
	void Awake()
	{
		InitialisationController.RegisterPostLoadMessageObject(OnPostLoad);
	}

	void OnDestroy()
	{
		InitialisationController.UnregisterPostLoadMessageObject(OnPostLoad);
	}

	public void OnPostLoad()
	{
		invoker.InitialiseInvokers();
	}

	public void Fire()
	{
		invoker.Fire(false);
	}

	public void FireDebug(bool debugEvent)
	{
		invoker.Fire(debugEvent);
	}
}
