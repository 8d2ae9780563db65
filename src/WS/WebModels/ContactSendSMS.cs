/*
 * Holds two strings, msisdn and url, tagged with DataMember order values one and two.
 */
using System.Runtime.Serialization;

namespace _cyneVo.WS.WebModels
{
    public class ContactSendSMS
    {

        [DataMember(Order = 1)]
        public string msisdn { get; set; }

        [DataMember(Order = 2)]
        public string url { get; set; }

    }
}
