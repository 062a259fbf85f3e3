/*
 * Opens the device's mail client with a mailto link to the support address, prefilled with a
 * localized subject and a body filled with device, app, language and ads-purchase details.
 */
using UnityEngine;

namespace Assets.Scripts.Managers
{
    public class CustomerServicesManager : ManagerBase
    {
        public void OnEmailCustomerServices()
        {
            var subject = System.Uri.EscapeDataString(Loc.EmailSubject);
            string mail = string.Format(
                "mailto:{0}?subject={1}&body={2}",
                 GameParameters.SupportEmail,
                subject,
                this.GetMailBody());
            Application.OpenURL(mail);
        }

        private string GetMailBody()
        {
            var body = Loc.EmailBody;
            var operationSystem = SystemInfo.operatingSystem;
            var deviceModel = SystemInfo.deviceModel;
            var appVersion = Application.version;
            var deviceUid = SystemInfo.deviceUniqueIdentifier;
            var systemLanguage = Application.systemLanguage.ToString();
            var applicationLanguage = Static.LanguageId;
            var adsStatus = GameState.IsAdsRemoved ? "full version active" : "not active";

            // The localized body is a format string; its placeholders {0} to {7} take these values
            // in order, the last being empty. Escaping happens after formatting so the filled-in
            // values are encoded too.
            body = string.Format(
                body,
                operationSystem,
                deviceModel,
                appVersion,
                deviceUid,
                systemLanguage,
                applicationLanguage,
                adsStatus,
                string.Empty);
            return System.Uri.EscapeDataString(body);
        }
    }
}
