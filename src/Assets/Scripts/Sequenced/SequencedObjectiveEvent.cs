/*
 * When its sequence starts, fires the objective event named eventId with value 1 and then ends the
 * sequence; in edit mode the GameObject is renamed after eventId.
 */
using UnityEngine;

public class SequencedObjectiveEvent : LevelSequence
{
	public string eventId;

	private SequencedObjectiveEvent()
	{

		onSequenceStart += Trigger;
	}

	public void Trigger(LevelSequence sequence)
	{
		Objective.TriggerObjectiveEvent(eventId, 1f);
        EndSequence();
		
	}

	private void OnDrawGizmos()
	{

		if (Application.isPlaying)
		{
			return;
		}

		string name = gameObject.name;

		
		name = "SequencedObjectiveEvent - " + eventId;

		if (gameObject.name != name)
		{
			gameObject.name = name;
		}

	}

}
