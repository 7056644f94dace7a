/*
 * Defines enumerations for settings such as therapy mode, patient type, time format, units and
 * language. Some members carry explicit numbers and the rest take the implicit sequence from zero,
 * so reordering members changes their values.
 */
namespace Elvifen.P5.Plugin.Parameters.P5InternalSpecialValues
{
    public enum TherapyMode
    {
        Cpap = 0,
        Hft = 1,
        S = 2,
        ST = 3,
        T = 4,
        autoST = 5,
        PSV = 6,
        aPCV = 7,
        PCV = 8,
        aVCV = 9,
        VCV = 10,
        pSIMV = 11,
        vSIMV = 12,
        MPVp = 13,
        MPVv = 14,
        TTV_VAPS_AE = 15,
    }

    public enum PatientType
    {
        Adult = 0
        , Pediatric = 1

    }

    public enum TimeFormat
    {
        _12h,
        _24h

    }

    public enum StatusControl
    {
        /// <summary>
        /// The values are implicit, so Automatic is 0, Off is 1 and On is 2, and inserting a member
        /// shifts every later one.
        /// </summary>
        Automatic,
        Off,
        On
    }

    public enum PressureUnit
    {
        mbar,
        hPa,
        cmH2O
    }

    public enum SystemInterfaceClient
    {
        PrismaHub,
        IntelliVue
    }

    public enum VtcEnabled
    {
        Off,
        On
    }

    public enum RateVtc
    {
        /// <summary>
        /// Each underlying value is one less than the number in the name; for example, _3 is 2.
        /// </summary>
        _1 = 0,
        _2 = 1,
        _3 = 2,
        _4 = 3,
    }

    // all values are according to ISO 639-1  (http://de.wikipedia.org/wiki/Liste_der_ISO-639-1-Codes)
    public enum Language
    {
        /// <summary>
        /// Undefined takes 0, so the language entries are numbered from 1 to 26.
        /// </summary>
        Undefined = 0,
        cs_CZ = 1,
        da_DK = 2,
        de_DE = 3,
        el_GR = 4,
        en_US = 5,
        es_MX = 6,
        fi_FI = 7,
        fr_FR = 8,
        hu_HU = 9,
        it_IT = 10,
        ja_JP = 11,
        ko_KR = 12,
        ms_MY = 13,
        nb_NO = 14,
        nl_NL = 15,
        pl_PL = 16,
        pt_BR = 17,
        pt_PT = 18,
        ro_RO = 19,
        ru_RU = 20,
        sk_SK = 21,
        sl_SL = 22,
        sv_SE = 23,
        tr_TR = 24,
        zh_Hans_CN = 25,
        zh_Hant_CN = 26,
    }
}
