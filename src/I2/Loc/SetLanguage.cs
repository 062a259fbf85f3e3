/*
 * Switches the localization's current language to the one named in _Language when applied.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
    {
        public string _Language;

       void OnClick()
       {
		    ApplyLanguage();
       }

        public void ApplyLanguage()
        {
			// Unknown language names are ignored and leave the current language unchanged.
			if (LocalizationManager.HasLanguage(_Language))
 		    	LocalizationManager.CurrentLanguage = _Language;
        }
    }
}
