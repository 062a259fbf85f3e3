/*
 * Collects every ViewBase under this object, hides their content, forwards their show and hide
 * events through OnViewShow and OnViewHide, shows StartView, and routes the Escape key to an
 * active view.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Utils.Views
{
	public class ViewsController : MonoBehaviour
	{
		ViewBase[] _views;
		
		public ViewBase StartView;
		
		public Action<ViewBase> OnViewShow;
		public Action<ViewBase> OnViewHide;

		public void Start()
		{
			// Passing true also finds views on inactive objects, so hidden views get wired up too.
			_views = this.GetComponentsInChildren<ViewBase>(true);
			foreach (var viewBase in _views)
			{
				viewBase.Content.SetActive(false);
				viewBase.OnShowEvent += RaiseOnViewShowEvent;
				viewBase.OnHideEvent += RaiseOnViewHideEvent;
			}
			
			StartView.Show();
		}

		void RaiseOnViewShowEvent(ViewBase viewBase)
		{
			if (OnViewShow != null)
			{
				OnViewShow(viewBase);
			}
		}

		void RaiseOnViewHideEvent(ViewBase viewBase)
		{
			if (OnViewHide != null)
			{
				OnViewHide(viewBase);
			}
		}

	    public void Update()
	    {
	        if (Input.GetKeyUp(KeyCode.Escape))
	        {
	            foreach (var viewBase in _views)
	            {
	                if (viewBase.IsActive)
	                {
	                    viewBase.OnBackKey();
	                    // Only the first active view in child order gets OnBackKey.
	                    break;
	                }
	            }
	        }
	    }
	}
}
