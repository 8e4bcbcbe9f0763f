namespace Pelvirio.ApplicationFramework.Models.GDS.GeneralEnums
{
    /// <summary>
    /// Kinds of ancillary segment. The names are compared with configured lists, so they are kept
    /// as written.
    /// </summary>
    public enum AncillaryTypes
    {
        MCO,
        SSR,
        TKT_ONLY,
        ATX,
        Auxiliary,
        Surface,
        Tour,
        Service,
        Misc,
        TRANSPORT,
        GROUND,
        HOTEL,
        OTHER
    }

    /// <summary>
    /// Product category of an Amadeus offer; no connector fills it yet.
    /// </summary>
    public enum AmadeusOfferProductCategories
    {
    }
}
