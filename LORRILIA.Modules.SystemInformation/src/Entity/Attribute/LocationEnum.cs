using System;

namespace LORRILIA.Modules.SystemInformation.Entity.Attribute
{
    /// <summary>
    /// unknown (-1) is the only negative member. default(LocationEnum) is 0, which has no name, so
    /// an unset value is not unknown.
    /// </summary>
    public enum LocationEnum : int 
    { 
        AU =    14,    //aus
        CA =    39,    //can
        IE =    68,    //ire
        UK =    242,  //uk
        DK =    61,    //dnk
        DE =    94,    //deu
        US =    244,   //USA
        ES =    217,   //esp
        FI =    77,    //fin
        FR =    84,    //fra
        IT =    118,   //ita
        JP =    122,    //jpn
        KR =    134,  //kor
        NO =    177,  //NOR
        NL =    176,  //NLD
        PL =    191,   //pol
        BR =    32,     //bra
        PT =    193,  //prt
        RU =    203,  //rus
        SE =    221,   //swe
        CN =    45,    //chn
        HK =    104,   //hkg
        TW =    237,   //twn
        unknown=-1
    }
}
