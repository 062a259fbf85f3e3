/*
 * Maps each product name to a default store link plus per-region links parsed from JSON. The
 * bundled file is parsed in Awake, and a downloaded file replaces the whole map if it loads and
 * parses. GetApplicationUrl picks the link keyed by the full language id, falls back to the
 * default, and returns an empty string for an unknown product.
 */
using System.Collections.Generic;
using I2.Loc.SimpleJSON;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class ProductLinks
    {
        public ProductLinks(string defaultLink)
        {
            DefaultLink = defaultLink;
            RegionLinks = new Dictionary<string, string>();
        }
        
        public string DefaultLink { get; set; }
        
        public Dictionary<string, string> RegionLinks;
    }
    
    public class ProductLinksManager : ManagerBase
    {
        public TextAsset DefaultRegionLinks;

        private Dictionary<string, ProductLinks> _products = new Dictionary<string, ProductLinks>();

        public void Awake()
        {
            ParseRegionLinks(DefaultRegionLinks.text);
            
            StartCoroutine(LoadRegionLinks());
        }

        private void ParseRegionLinks(string json)
        {
            Debug.Log("ProductLinksManager. Parse region links.");
            
            // Filled apart and swapped in whole, so the downloaded file fully replaces the bundled
            // one. Add throws on a duplicate name, and any throw keeps the previous map.
            var products = new Dictionary<string, ProductLinks>();
            
            var jsonRoot = JSON.Parse(json);
            foreach (JSONNode productNode in jsonRoot["products"].AsArray)
            {
                // Every product object key other than "name" and "default" is read as a region
                // key.
                var productId = (string) productNode["name"];
                var productDefaultLink = (string) productNode["default"];
                var productLinks = new ProductLinks(productDefaultLink);
                foreach (var productKey in productNode.AsObject.Keys)
                {
                    if (productKey == "name" || productKey == "default")
                    {
                        continue;
                    }
                    productLinks.RegionLinks.Add(productKey, productNode[productKey]);
                }
                products.Add(productId, productLinks);
            }
            _products = products;
            
            Debug.Log("ProductLinksManager. Region links are parsed. Products count: " + _products.Count);
        }

        private System.Collections.IEnumerator LoadRegionLinks()
        {
            Debug.Log("ProductLinksManager. Load region links by url: " + GameParameters.RegionLinksUrl);
            
            var www = new WWW(GameParameters.RegionLinksUrl);
            
            yield return www;

            if (www.error == null)
            {
                ParseRegionLinks(www.text);
            }
            else
            {
                Debug.Log("ProductLinksManager. Region links loading error: " + www.error);
            }
        }
        
        public string GetApplicationUrl(string id)
        {
            if (_products.ContainsKey(id))
            {
                var productLinks = _products[id];
                // Looks up the full LanguageId, not the two-letter form used elsewhere.
                return productLinks.RegionLinks.ContainsKey(Static.LanguageId) ? productLinks.RegionLinks[Static.LanguageId] : productLinks.DefaultLink;
            }
            else
            {
                Debug.Log("ProductLinksManager. Can't find product with id: " + id);
                return string.Empty;
            }
        }
    }
}
