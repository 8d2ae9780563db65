/*
 * Declares message-type codes with explicit, non-contiguous values, and a language list whose
 * values come from declaration order.
 */
namespace _cyneVo
{
    public enum e_Type_Message
    {
        EmailTicketDematerialise = 69,
        EmailVetementPret = 70,
        EmailEmbasement = 71,
        EmailInfo = 72,
        EmailVetementPretAvecEmbasement = 73,
        EmailSousLotPret = 74,
        SMSVetementPret = 83,
        SMSEmbasement = 84,
        SMSInfo = 85,
        SMSTicket = 86,
        SMSVetementPretAvecEmbasement = 87,
        SMSAutomatique = 88,
        SMSSousLotPret = 89,
        /// <summary>
        /// This member is declared out of numeric order; only its explicit value, not its position,
        /// matters.
        /// </summary>
        EmailTicketLivraisonDematerialise = 76,
        CommSousLotPret = 49
    }

    /// <summary>
    /// With no explicit values, members number from 0 in declaration order, so inserting or moving
    /// one shifts every later value.
    /// </summary>
    public enum e_Language
    {
        ptBR,
        esMX,
        enEN,
        frFR,
        esAR,
        esES,
        roRo,
        srRS,
        deDE,
        elGR,
        csCZ,
        ruRU,
        bgBG,
        hrHR,
        huHU,
        arAR,
        plPL,
        geGE
    }
}
