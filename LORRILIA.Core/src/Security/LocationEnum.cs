namespace LORRILIA.Core.Security
{
    /// <summary>
    /// Each country code maps to a fixed positive integer. unknown is -1, below every listed value,
    /// so it cannot collide with a real country.
    /// </summary>
    public enum LocationEnum
    {
        AU=14,
        CA=39,
        IE=68,
        UK=242,
        DK=61,
        DE=94,
        US=244,
        ES=217,
        FI=77,
        FR=84,
        IT=118,
        JP=122,
        KR=134,
        NO=177,
        NL=176,
        PL=191,
        BR=32,
        PT=193,
        RU=203,
        SE=221,
        CN=45,
        HK=104,
        TW=237,
        unknown = -1
    }
}
