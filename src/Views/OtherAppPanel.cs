using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.Views
{
    public class OtherAppPanel : MonoBehaviour
    {
        public ProductLinksManager ProductLinksManager;
        public OtherAppsManager OtherAppsManager;

        public RawImage Icon;
        public Text Title;
        public Text Description;

        /// <summary>
        /// Downloaded icons are kept by item id for this panel's lifetime, so an item shown again
        /// reuses its texture without downloading.
        /// </summary>
        private Dictionary<string, Texture2D> _iconsCache = new Dictionary<string, Texture2D>();

        private OtherAppItem _item;

        public void Show()
        {
            if (!OtherAppsManager.HasAnyItems)
            {
                return; // No Any Items to show.
            }
            
            gameObject.SetActive(true);
            // Bind runs only after the object is activated, which StartCoroutine needs.
            var item = OtherAppsManager.GetNextItem();
            Bind(item);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void Bind(OtherAppItem item)
        {
            _item = item;
            Title.text = _item.Title;
            Description.text = _item.Description;
            StartCoroutine(DownloadIcon());
        }

        private IEnumerator DownloadIcon()
        {
            // The icon stays hidden until a texture is available, and stays hidden if the download
            // fails.
            Icon.gameObject.SetActive(false);
            if (_iconsCache.ContainsKey(_item.Id))
            {
                ShowIcon();
                yield break;
            }

            Debug.Log(string.Format("Other App Icon '{0}' download started from path '{1}'", _item.Id, _item.IconUrl));
            var www = new WWW(_item.IconUrl);
            yield return www;

            // A null error means the download succeeded, and only then is the texture cached.
            if (www.error == null)
            {
                _iconsCache.Add(_item.Id, www.texture);
                ShowIcon();
                Debug.Log(string.Format("Other App Icon '{0}' is downloaded from path {1}.", _item.Id, _item.IconUrl));
            }
            else
            {
                Debug.Log(string.Format("Other App Icon download error: {0}. Url: {1} ", www.error, _item.IconUrl));
            }
        }

        private void ShowIcon()
        {
            Icon.gameObject.SetActive(true);
            Icon.texture = _iconsCache[_item.Id];
        }

        /// <summary>
        /// Uses the currently bound item, so Show must have run first.
        /// </summary>
        public void Redirect()
        {
            var url = ProductLinksManager.GetApplicationUrl(_item.Id);
            Debug.Log(string.Format("OtherAppsManager. Redirect to game '{0}', url '{1}'.", _item.Id, url));
            Application.OpenURL(url);
        }
    }
}
