/*
 * Shows exactly one of two objects: active while RewardDoublerManager reports the doubler enabled,
 * notActive otherwise. It refreshes on each enable and on the manager's enable and disable events.
 */
using UnityEngine;

public class RewardDoublerActivatedDisplay : MonoBehaviour {

    public GameObject notActive;
    public GameObject active;

    void UpdateVisibility()
    {
        if (notActive != null)
        {
            notActive.SetActive(!RewardDoublerManager.RewardDoublerEnabled);
        }
        if (active != null)
        {
            active.SetActive(RewardDoublerManager.RewardDoublerEnabled);
        }
    }

    void OnEnable()
    {
        UpdateVisibility();
    }

	void Awake () {
        RewardDoublerManager.onRewardDoublerEnabled += UpdateVisibility;
        RewardDoublerManager.onRewardDoublerDisabled += UpdateVisibility;
	}

}
