/*
 * Snaps a horizontal ScrollRect to evenly spaced pages, one page for each active entry in
 * objItems. Ending a drag or tapping a side button recomputes the pages and picks a target page,
 * and Update eases the scroll position toward that target while no drag is in progress. The Index
 * setter saves the page under a key ending in lastIndexString and calls indexChangedAction on
 * every set, and Start restores the saved page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class ScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler 
{
	public ScrollRect scrollRect;
	float[] page = { 0, 0.25f, 0.5f, 0.75f, 1 };
	public float smooting = 4f;
	public int count = 5;
	private float targethorizontal = 0;
	private bool isDrag = false;

	public int index = 0;

	public GameObject[] objItems;
	public GameObject[] objChestSkeletons;
	public string lastIndexString = string.Empty;
	public Button buttonLeft;
	public Button buttonRight;

	public UnityAction indexChangedAction;

	public void OnScrollValueChange(Vector2 v)
	{
		// Turns on the skeleton at the same position as each active item, and only when the
		// skeleton array is not empty.
		for (int i = 0; i < objItems.Length; ++ i)
		{
			if (objItems[i].activeSelf && objChestSkeletons.Length > 0)
			{
				objChestSkeletons[i].SetActive(true);
			}
		}
	}

	public void OnBeginDrag (PointerEventData eventData) 
	{
		isDrag = true;
		for (int i = 0; i < objItems.Length; ++ i)
		{
			if (objItems[i].activeSelf && objChestSkeletons.Length > 0)
			{
				objChestSkeletons[i].SetActive(true);
			}
		}
	}

	public void CalcCountAndPage()
	{
		count = 0;
		for (int i = 0; i < objItems.Length; ++ i)
		{
			if (objItems[i].activeSelf)
			{
				count++;
			}
		}

		if (count > 0)
		{
			page = new float[count];
			for (int i = 0; i < count; ++ i)
			{
				// Example: 3 items give 0, 0.5 and 1. One item sits at 0.
				page[i] = count > 1 ? (float)i / (count - 1) : 0f;
			}
		}
	}

	public void OnEndDrag(PointerEventData eventData) 
	{
		isDrag = false;
		
		CalcCountAndPage();

		// Clamps an index left over from a time when more items were active.
		if (count > 0 && Index > count - 1)
		{
			Index = count - 1;
		}

		float posX = scrollRect.horizontalNormalizedPosition;
		float currentDis = Mathf.Abs(page[Index] - posX);

		// Picks the page nearest the current position; the strict comparison keeps the current
		// Index on a tie. Example: pages 0, 0.5 and 1, position 0.7, Index 0: page 0.5 is nearer,
		// page 1 is not, so the target becomes 0.5.
		for (int i = 0; i < page.Length; i++)
		{
			float dis = Mathf.Abs(page[i] - posX);
			if (dis < currentDis)
			{
				Index = i;
				currentDis = dis;
			}
		}

		targethorizontal = page[Index];

		RefreshButtons();
	}

	public int Index
	{
		get
		{
			return index;
		}

		set
		{
			index = value;

			if (indexChangedAction != null)
			{
				indexChangedAction();
			}

			PlayerPrefs.SetInt("last_index_" + lastIndexString, Index);

			Debug.Log("index = " + Index);
		}
	}

	void Start () 
	{
		Index = PlayerPrefs.GetInt("last_index_" + lastIndexString, 0);
		CalcCountAndPage();

		// A saved index past the items now shown goes to the last page, as in OnEndDrag.
		if (count > 0 && Index > count - 1)
		{
			Index = count - 1;
		}

		targethorizontal = page[Index];

		scrollRect.horizontalNormalizedPosition = targethorizontal;

		RefreshButtons();

		Debug.Log("read index = " + Index);
	}

	public void RefreshButtons()
	{
		buttonLeft.interactable = true;
		buttonRight.interactable = true;

		if (Index == 0)
		{
			buttonLeft.interactable = false;
		}

		// With a single page both conditions hold, so both buttons are disabled.
		if (Index == count - 1)
		{
			buttonRight.interactable = false;
		}
	}

	public void RefreshContent()
	{
		OnEndDrag(null);
		RefreshButtons();
	}

	public void MoveToPage(int pageIndex)
	{
		Index = pageIndex;
		targethorizontal = page[Index];
		RefreshButtons();
	}

	public void OnButtonLeftTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");

		// Snaps to the nearest page before stepping, so a tap during an unfinished glide moves one
		// page from where the view actually is.
		OnEndDrag(null);
		if (Index > 0)
		{
			Index --;
			targethorizontal = page[Index];

			RefreshButtons();
		}
	}

	public void OnButtonRightTaped()
	{
		MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
		
		OnEndDrag(null);
		RefreshButtons();
		if (Index < count - 1)
		{
			Index ++;

			targethorizontal = page[Index];
			
			RefreshButtons();
		}
	}
	
	void Update () 
	{
		if (!isDrag) 
		{
			// Covers a fraction of the remaining gap each frame. Example: smooting 4 and a frame
			// of 0.02 seconds close 8% of the distance.
			scrollRect.horizontalNormalizedPosition = Mathf.Lerp(scrollRect.horizontalNormalizedPosition,targethorizontal,Time.deltaTime * smooting);
		}
	}
}
