/*
 * Walks the children of caseMenuElementParent by index, up to RewardCaseManager.MAX_CASE_SLOTS,
 * and swaps the child at each index for a new copy of the caseMenuElement prefab. The copy takes
 * that child's position, rotation and scale and stores the index as its slot. In the editor,
 * pressing E adds an earned case.
 */
using System.Collections.Generic;
using UnityEngine;

public class CaseMenu : MonoBehaviour
{
	public CaseMenuItem caseMenuElement;

	public Transform caseMenuElementParent;

	private List<CaseMenuItem> caseItems = new List<CaseMenuItem>();

	private List<ScrollingMenuElement> caseMenuItems = new List<ScrollingMenuElement>();

	private void Awake()
	{
		for (int i = 0; i < RewardCaseManager.MAX_CASE_SLOTS; i++)
		{
			if (caseMenuElementParent.childCount > i)
			{
				Transform child = caseMenuElementParent.GetChild(i);
				CaseMenuItem caseMenuItem = Object.Instantiate(caseMenuElement);
				caseMenuItem.caseSlot = i;
				caseItems.Add(caseMenuItem);
				// Kept in step with caseItems, so the same index gives the slot's item and its
				// scrolling element.
				caseMenuItems.Add(caseMenuItem.GetComponent<ScrollingMenuElement>());
				caseMenuItem.transform.parent = caseMenuElementParent;
				caseMenuItem.transform.position = child.position;
				caseMenuItem.transform.rotation = child.rotation;
				caseMenuItem.transform.localScale = child.localScale;
				Object.Destroy(child.gameObject);
			}
		}
	}

	private void Update()
	{
		if (Application.isEditor && Input.GetKeyDown(KeyCode.E))
		{
			// Clearing first when every slot is full makes sure CaseEarned always has a free slot
			// to fill.
			if (!RewardCaseManager.HasEmptyCaseSlot())
			{
				RewardCaseManager.ClearCases();
			}
			RewardCaseManager.CaseEarned();
		}
	}
}
