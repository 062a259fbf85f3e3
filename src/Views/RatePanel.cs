/*
 * Star rating panel: Show resets every star and result state, the first pick lights stars, and
 * after a delay a matching result state replaces the stars.
 */
using System.Collections;
using Assets.Scripts.Utils;
using UnityEngine;

namespace Assets.Scripts.Views
{
	public class RatePanel : Managers.ManagerBase
	{
		public GameObject StarsState;
		public GameObject[] SelectedStarStates;
		public GameObject[] ActiveStars;
		public float StateSwitchDelay;

		private bool _wasStarsSelected;

		public void Show()
		{
			gameObject.SetActive(true);
			ActiveStars.ForEach(a => a.SetActive(false));
			SelectedStarStates.ForEach(a => a.SetActive(false));
			_wasStarsSelected = false;
			StarsState.SetActive(true);
		}

		public void Hide()
		{
			gameObject.SetActive(false);
		}

		public void OnSelectStars(int amount)
		{
			// Only the first pick after Show counts, until Show clears the flag.
			if (_wasStarsSelected) return;

			// Assumes exactly five ActiveStars; amount 3 lights indices 0 to 2.
			for (int i = 0; i < 5; i++)
			{
				ActiveStars[i].SetActive(i < amount);
			}

			_wasStarsSelected = true;
			StartCoroutine(SwitchToState(amount));
		}

		private IEnumerator SwitchToState(int selectedStars)
		{
			yield return new WaitForSeconds(StateSwitchDelay);
			StarsState.SetActive(false);
			// Result states are zero-based, so amount 1 shows SelectedStarStates[0]; amount must
			// be 1 to 5.
			SelectedStarStates[selectedStars - 1].SetActive(true);
		}

		public void OnRate()
		{
			Debug.Log($"RedirectToReview. URL: {Target.ReviewUrl}");
			Application.OpenURL(Target.ReviewUrl);
		}
	}
}
