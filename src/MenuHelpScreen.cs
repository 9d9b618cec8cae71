/*
 * Pages through a help tutorial. Awake instantiates one hidden copy of each page prefab under
 * tutParent, OnEnable subscribes to button events and shows page 0, and left and right clicks move
 * one page. At either end the outer button's id becomes closeHelp, so the menu controller closes
 * the screen.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuHelpScreen : MonoBehaviour
{
	const string leftButtonId = "left";
	const string rightButtonId = "right";
	const string closeButtonId = "closeHelp";

	/// <summary>
	/// -1 means no page shown yet; ShowPage ignores out-of-range indices, so the first SetPage has
	/// nothing to hide.
	/// </summary>
	int currentIndex = -1;
	public Transform tutParent;
	public MainButton btnPrev;
	public MainButton btnNext;
	public GameObject[] tutorialPages;
	GameObject[] tutorialSteps;
	

    void Awake()
	{
		BuildTutPages();
	}

    void OnEnable()
    {
        MainButton.onActivate += OnBtnClick;
		// Reopening the screen always starts again at page 0.
		SetPage(0);
    }

    void OnDisable()
    {
        MainButton.onActivate -= OnBtnClick;
    }

    void OnBtnClick(string buttonId)
    {
		switch(buttonId)
		{
			case leftButtonId:
				ShowPrev();
				break;

			case rightButtonId:
				ShowNext();
				break;
		}
	}
	
	void BuildTutPages()
	{
		tutorialSteps = new GameObject[tutorialPages.Length];
		
		for(int i = 0; i < tutorialPages.Length; i++)
		{
			tutorialSteps[i] = Instantiate(tutorialPages[i]) as GameObject;
			tutorialSteps[i].transform.parent = tutParent;
			tutorialSteps[i].transform.localPosition = Vector3.forward;
			tutorialSteps[i].transform.localScale = Vector3.one;
			tutorialSteps[i].transform.localRotation = Quaternion.identity;
			tutorialSteps[i].gameObject.SetActive(false);
		}
	}
	
	void ShowPrev()
	{
		if(CanStepLeft())
		{
			SetPage(currentIndex - 1);
		}
		else
		{
			ReturnToMenu();
		}
	}
	
	void ShowNext()
	{
		if(CanStepRight())
		{
			SetPage(currentIndex + 1);
		}
		else
		{
			ReturnToMenu();
		}
	}
	
	void SetPage(int i)
	{
		ShowPage(i, true);
		
		// Skipping the hide when the index is unchanged lets SetPage re-show the current page
		// without hiding it again.
		if(currentIndex != i)
		{
			ShowPage(currentIndex, false);
		}
		
		currentIndex = i;
		// E.g. with three pages, page 0 turns prev into closeHelp and page 2 turns next into
		// closeHelp.
		btnPrev.buttonId = CanStepLeft() ? leftButtonId : closeButtonId;
		btnNext.buttonId = CanStepRight() ? rightButtonId : closeButtonId;
	}
	
	bool CanStepLeft()
	{
		return currentIndex > 0;
	}
	
	bool CanStepRight()
	{
		return currentIndex + 1 < tutorialSteps.Length;
	}
	
	void ShowPage(int i, bool show)
	{
		if(i < 0 || i >= tutorialSteps.Length) { return; }
		
		tutorialSteps[i].SetActive(show);
	}
	
	void ReturnToMenu()
	{
	}
}
