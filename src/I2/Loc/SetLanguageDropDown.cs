/*
 * Fills the attached Dropdown with every available language each time it is enabled and selects
 * the current one. Picking another entry then changes the current language; without a Dropdown
 * component nothing happens.
 */
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
    [AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour
    {
        void OnEnable()
        {
            var dropdown = GetComponent<Dropdown>();
            if (dropdown == null)
                return;

            // Update Current Language index
            var mCurrentLanguage = LocalizationManager.CurrentLanguage;
			// Sources are loaded on demand so the list is not empty merely because none had loaded
			// yet.
			if (LocalizationManager.Sources.Count == 0)
				LocalizationManager.UpdateSources();
			var mLanguages = LocalizationManager.GetAllLanguages();

			dropdown.ClearOptions ();
			dropdown.AddOptions (mLanguages);

			// IndexOf gives -1 when the current language is missing from the list.
			dropdown.value = mLanguages.IndexOf(mCurrentLanguage);

            // Removing before adding keeps a single subscription across repeated enables.
            dropdown.onValueChanged.RemoveListener(OnValueChanged);
            dropdown.onValueChanged.AddListener(OnValueChanged);
		}

		void OnValueChanged(int index)
		{
            var dropdown = GetComponent<Dropdown>();
			// A negative index falls back to the first language and is written back to the
			// dropdown.
			if (index < 0) {
				index = 0;
				dropdown.value = index;
			}
			
			// The option's display text is used directly as the language name.
			var mLanguage = dropdown.options[index].text;
			LocalizationManager.CurrentLanguage = mLanguage;
		}
    }
}
