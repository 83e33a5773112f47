using System;

namespace Services.Models
{
    /// <summary>
    /// A subscription as the licence server describes it.
    /// </summary>
    public class SubscriptionInformationDetails
    {
        public int Computers { get; set; }

        public int Computers_Total { get; set; }

        public string Link { get; set; }

        public DateTime Expiration_Time { get; set; }
    }
}
