using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Services.Definitions;
using Services.Models;
using Services.Utils;

namespace Services
{
    /// <summary>
    /// The licence check: the activation code stored in HKLM\SOFTWARE\FennoLin (ActivationCode) is
    /// activated only while the licence server, at the address the LicenseServerUrl value names,
    /// describes it with an expiration time still to come.
    /// </summary>
    public class SubscriptionUtils
    {
        private const string DefaultLicenseServerUrl = "https://fennolin.com/api/subscription";

        public RegistrationResponseTypes getRegistrationStatus()
        {
            return getRegistrationStatus("", true);
        }

        /// <summary>
        /// Checks the given code, or the stored one when it is empty; with storeExpiration the
        /// server's expiration time is kept for GetSerialExpirationDaysLeftOffiline.
        /// </summary>
        public RegistrationResponseTypes getRegistrationStatus(string activationCode, bool storeExpiration)
        {
            string code = string.IsNullOrEmpty(activationCode) ? getActivationCode() : activationCode;
            if (string.IsNullOrEmpty(code))
                return RegistrationResponseTypes.NOT_ACTIVATED;

            SubscriptionInformationDetails details = getSubscriptionInformationDetails(code);
            if (details == null || details.Expiration_Time <= DateTime.Now)
                return RegistrationResponseTypes.NOT_ACTIVATED;

            if (storeExpiration)
            {
                try
                {
                    RegistryUtils.SetRegistryKeyValue("ExpirationDate", details.Expiration_Time.ToString("o", CultureInfo.InvariantCulture), true);
                }
                catch (Exception)
                {
                }
            }
            return RegistrationResponseTypes.COMPLETE;
        }

        public string getActivationCode()
        {
            return RegistryUtils.GetRegistryKeyValue<string>("ActivationCode", true);
        }

        /// <summary>
        /// Days left until the expiration time stored by the last online check; 0 when none.
        /// </summary>
        public int GetSerialExpirationDaysLeftOffiline()
        {
            DateTime expiration;
            if (!DateTime.TryParse(RegistryUtils.GetRegistryKeyValue<string>("ExpirationDate", true), CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind, out expiration))
                return 0;
            return Math.Max(0, (expiration - DateTime.Now).Days);
        }

        /// <summary>
        /// Asks the licence server about the code; null when it does not know it or can't be
        /// reached.
        /// </summary>
        public SubscriptionInformationDetails getSubscriptionInformationDetails(string activationCode)
        {
            string url = RegistryUtils.GetRegistryKeyValue<string>("LicenseServerUrl", true) ?? DefaultLicenseServerUrl;
            try
            {
                using (var client = new WebClient())
                {
                    byte[] answer = client.UploadValues(url, new NameValueCollection { { "code", activationCode } });
                    return JsonConvert.DeserializeObject<SubscriptionInformationDetails>(Encoding.UTF8.GetString(answer));
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
