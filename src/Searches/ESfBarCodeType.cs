/*
 * Lists barcode kinds, each tagged with a Description attribute label that reflection can read,
 * and some labels repeat.
 */
using System.ComponentModel;

namespace _cyneVo.Searches
{
    public enum ESfBarCodeType
    {
        [Description("VIDE")]//Cas a rien
        None = 0,
        [Description("GS1_128 Preimprimé")]
        EPI = 1,
        [Description("Minitag")]
        MiniTag = 2,
        [Description("GS1_128 Housse")]
        Housse = 3,
        [Description("HousseEPI")]
        HousseEPI = 4,

        [Description("QrCode")]
        QrCode = 5,

        /// <summary>
        /// B2BCarteClient and B2BCarteEmployee share one description text, so mapping a description
        /// back to a value cannot tell them apart.
        /// </summary>
        [Description("B2B QrCode")]
        B2BCarteClient = 10,
        [Description("B2B QrCode")]
        B2BCarteEmployee =11,

        [Description("B2B Barcode EPI")]
        B2Bepi =12,
        [Description("B2B Barcode MiniTagDigiTag")]
        B2BMiniTag_DigiTag =13,
        [Description("B2B Nom")]
        B2BNom =90,

        /// <summary>
        /// Vide carries the same description as None but a different value, 99.
        /// </summary>
        [Description("VIDE")]
        Vide =99,
    }
}
