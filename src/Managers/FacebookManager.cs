/*
 * Starts a Facebook SDK app session when the object wakes, initializing the SDK first if needed.
 */
using Facebook.Unity;
using UnityEngine;

namespace Assets.Scripts.Managers
{
    /// <summary>
    /// Responsibility for Facebook_SDK_Unity activation
    /// </summary>
    public class FacebookManager : MonoBehaviour
    {
        public void Awake()
        {
            ActivateFacebookSession();
        }

        private void ActivateFacebookSession()
        {
            if (FB.IsInitialized)
            {
                Debug.Log("FacebookManager. Is initialized. Activate App.");
                FB.ActivateApp();
            }
            else
            {
                Debug.Log("FacebookManager. Is not initialized. Init.");
                // When the SDK is not yet initialized, activation waits for the init callback
                // instead of running at once.
                FB.Init(() =>
                {
                    Debug.Log("FacebookManager. Initialization success. Activate App.");
                    FB.ActivateApp();
                });
            }
        }
    }
}
