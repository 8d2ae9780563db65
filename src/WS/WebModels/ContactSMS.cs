/*
 * Groups a campaign identifier with contact, identifier and email values, all held as plain
 * strings and tagged with DataMember order values one to five.
 */
using System.Runtime.Serialization;

namespace _cyneVo.WS.WebModels
{
    public class ContactSMS
    {

        [DataMember(Order = 1)]
        public string campaign_uuid { get; set; }

        [DataMember(Order = 2)]
        public string contacts { get; set; }

        [DataMember(Order = 3)]
        public string ID_Syteno { get; set; }

        [DataMember(Order = 4)]
        public string ID_Email { get; set; }

        [DataMember(Order = 5)]
        public string Email { get; set; }
    }
}
