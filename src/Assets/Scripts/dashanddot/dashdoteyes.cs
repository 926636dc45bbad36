/*
 * Drives a 12-segment eye display: activeeyese, set by dashanddot, is the wanted level 0..7, and
 * lastactiveeyese moves one step toward it at most every 20 ms, so a change shows as a gradual
 * fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class dashdoteyes : MonoBehaviour
	{
	public GameObject[] eyes;

	public int activeeyese;
	public int lastactiveeyese;
	int nexteyestime;

	void Start()
		{
		for (int i = 0; i < eyes.Length; i++)
			{
			eyes [i].SetActive (false);
			}

		activeeyese = 0;
		lastactiveeyese = 0;
		}

	void FixedUpdate()
		{
		// TickCount is in milliseconds; nexteyestime starts at 0, so the first step can happen at
		// once.
		if (System.Environment.TickCount >= nexteyestime)
			{
			nexteyestime = System.Environment.TickCount + 20;
			if (activeeyese != lastactiveeyese)
				{
				if (activeeyese < lastactiveeyese)
					{
					lastactiveeyese--;
					} else
					{
					lastactiveeyese++;
					}
				}
			}

		// Level 1 lights segment 0, levels 2..6 each add two segments and level 7 adds the last,
		// so all 12 are lit at 7; eyes needs at least 12 entries.
		eyes [0].SetActive (lastactiveeyese > 0);
		eyes [1].SetActive (lastactiveeyese > 1);
		eyes [2].SetActive (lastactiveeyese > 1);
		eyes [3].SetActive (lastactiveeyese > 2);
		eyes [4].SetActive (lastactiveeyese > 2);
		eyes [5].SetActive (lastactiveeyese > 3);
		eyes [6].SetActive (lastactiveeyese > 3);
		eyes [7].SetActive (lastactiveeyese > 4);
		eyes [8].SetActive (lastactiveeyese > 4);
		eyes [9].SetActive (lastactiveeyese > 5);
		eyes [10].SetActive (lastactiveeyese > 5);
		eyes [11].SetActive (lastactiveeyese > 6);

		}
	
	void Update()
		{
		
		}
	}
