using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
	/// <summary>
	/// This enum is type-equivalent to the Office MsoLanguageID through the library GUID and full
	/// name, so both strings must stay exact. Every value crosses COM as a raw int, so members must
	/// not be renumbered or reordered by value. Several members are aliases that share one number:
	/// Kirghiz and Kyrgyz at 1088, MacedonianFYROM and Macedonian at 1071, Sutu and Sesotho at
	/// 1072, and FrenchZaire and FrenchCongoDRC at 9228. For such a value, ToString and
	/// Enum.GetName may return either name, and a switch may not list both aliases as cases.
	/// Compare these values numerically, never by their names. An id that Office returns may also
	/// have no member here. Casting it still works, but ToString then gives the bare number, for
	/// example "9999". Mixed (-2) and None (0) are not real languages and need separate handling
	/// where a real language is expected.
	/// </summary>
	[TypeIdentifier("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoLanguageID")]
    public enum MsoLanguageID
    {
        /// <summary>  
        /// mixed languages, multilingual
        /// </summary>
        msoLanguageIDMixed = -2,
        /// <summary>  
        /// None
        /// </summary>
        msoLanguageIDNone = 0,
        /// <summary>  
        /// No Proofing
        /// </summary>
        msoLanguageIDNoProofing = 1024,
        /// <summary>  
        /// Afrikaans
        /// </summary>
        msoLanguageIDAfrikaans = 1078,
        /// <summary>  
        /// Albanian
        /// </summary>
        msoLanguageIDAlbanian = 1052,
        /// <summary>  
        /// Amharic
        /// </summary>
        msoLanguageIDAmharic = 1118,
        /// <summary>  
        /// Arabic Algeria
        /// </summary>
        msoLanguageIDArabicAlgeria = 5121,
        /// <summary>  
        /// Arabic_Bahrain
        /// </summary>
        msoLanguageIDArabicBahrain = 15361,
        /// <summary>  
        /// Arabic_Egypt
        /// </summary>
        msoLanguageIDArabicEgypt = 3073,
        /// <summary>  
        /// Arabic_Iraq
        /// </summary>
        msoLanguageIDArabicIraq = 2049,
        /// <summary>
        /// Arabic_Jordan
        /// </summary>
        msoLanguageIDArabicJordan = 11265,
        /// <summary>  
        /// Arabic_Kuwait
        /// </summary>
        msoLanguageIDArabicKuwait = 13313,
        /// <summary>  
        /// Arabic_Lebanon
        /// </summary>
        msoLanguageIDArabicLebanon = 12289,
        /// <summary>  
        /// Arabic_Libya
        /// </summary>
        msoLanguageIDArabicLibya = 4097,
        /// <summary>  
        /// Arabic_Morocco
        /// </summary>
        msoLanguageIDArabicMorocco = 6145,
        /// <summary>  
        /// Arabic_Oman
        /// </summary>
        msoLanguageIDArabicOman = 8193,
        /// <summary>  
        /// Arabic_Qatar
        /// </summary>
        msoLanguageIDArabicQatar = 16385,
        /// <summary>  
        /// Arabic
        /// </summary>
        msoLanguageIDArabic = 1025,
        /// <summary>  
        /// Arabic_Syria
        /// </summary>
        msoLanguageIDArabicSyria = 10241,
        /// <summary>  
        /// Arabic_Tunisia
        /// </summary>
        msoLanguageIDArabicTunisia = 7169,
        /// <summary>  
        /// Arabic_UAE
        /// </summary>
        msoLanguageIDArabicUAE = 14337,
        /// <summary>  
        /// Arabic_Yemen
        /// </summary>
        msoLanguageIDArabicYemen = 9217,
        /// <summary>  
        /// Armenian
        /// </summary>
        msoLanguageIDArmenian = 1067,
        /// <summary>  
        /// Assamese
        /// </summary>
        msoLanguageIDAssamese = 1101,
        /// <summary>  
        /// Azerbaijani Cyrillic
        /// </summary>
        msoLanguageIDAzeriCyrillic = 2092,
        /// <summary>  
        /// Azerbaijani Latin
        /// </summary>
        msoLanguageIDAzeriLatin = 1068,
        /// <summary>  
        /// Basque
        /// </summary>
        msoLanguageIDBasque = 1069,
        /// <summary>  
        /// Belgian French
        /// </summary>
        msoLanguageIDBelgianFrench = 2060,
        /// <summary>  
        /// Belgian Dutch
        /// </summary>
        msoLanguageIDBelgianDutch = 2067,
        /// <summary>  
        /// Bengali
        /// </summary>
        msoLanguageIDBengali = 1093,
        /// <summary>  
        /// Bosnian
        /// </summary>
        msoLanguageIDBosnian = 4122,
        /// <summary>  
        /// Bosnian_BosniaHerzegovina_Cyrillic
        /// </summary>
        msoLanguageIDBosnianBosniaHerzegovinaCyrillic = 8218,
        /// <summary>  
        /// Bosnian_BosniaHerzegovina_Latin
        /// </summary>
        msoLanguageIDBosnianBosniaHerzegovinaLatin = 5146,
        /// <summary>  
        /// Bulgarian
        /// </summary>
        msoLanguageIDBulgarian = 1026,
        /// <summary>  
        /// Burmese
        /// </summary>
        msoLanguageIDBurmese = 1109,
        /// <summary>  
        /// Byelorussian
        /// </summary>
        msoLanguageIDByelorussian = 1059,
        /// <summary>  
        /// Catalan
        /// </summary>
        msoLanguageIDCatalan = 1027,
        /// <summary>  
        /// Cherokee
        /// </summary>
        msoLanguageIDCherokee = 1116,
        /// <summary>  
        /// Chinese_HongKongSAR
        /// </summary>
        msoLanguageIDChineseHongKongSAR = 3076,
        /// <summary>  
        /// Chinese_MacaoSAR
        /// </summary>
        msoLanguageIDChineseMacaoSAR = 5124,
        /// <summary>  
        /// Chinese_Simplified
        /// </summary>
        msoLanguageIDSimplifiedChinese = 2052,
        /// <summary>  
        /// Chinese_Singapore
        /// </summary>
        msoLanguageIDChineseSingapore = 4100,
        /// <summary>  
        /// Chinese_Traditional
        /// </summary>
        msoLanguageIDTraditionalChinese = 1028,
        /// <summary>  
        /// Croatian
        /// </summary>
        msoLanguageIDCroatian = 1050,
        /// <summary>  
        /// Czech
        /// </summary>
        msoLanguageIDCzech = 1029,
        /// <summary>  
        /// Danish
        /// </summary>
        msoLanguageIDDanish = 1030,
        /// <summary>  
        /// Divehi
        /// </summary>
        msoLanguageIDDivehi = 1125,
        /// <summary>  
        /// Dzongkha Bhutan
        /// </summary>
        msoLanguageIDDzongkhaBhutan = 2129,
        /// <summary>  
        /// Dutch
        /// </summary>
        msoLanguageIDDutch = 1043,
        /// <summary>  
        /// Edo
        /// </summary>
        msoLanguageIDEdo = 1126,
        /// <summary>  
        /// English_Australia
        /// </summary>
        msoLanguageIDEnglishAUS = 3081,
        /// <summary>  
        /// English_Belize
        /// </summary>
        msoLanguageIDEnglishBelize = 10249,
        /// <summary>  
        /// English_Canadian
        /// </summary>
        msoLanguageIDEnglishCanadian = 4105,
        /// <summary>  
        /// English_Caribbean
        /// </summary>
        msoLanguageIDEnglishCaribbean = 9225,
        /// <summary>  
        /// English_Indonesia
        /// </summary>
        msoLanguageIDEnglishIndonesia = 14345,
        /// <summary>  
        /// English_Ireland
        /// </summary>
        msoLanguageIDEnglishIreland = 6153,
        /// <summary>  
        /// English_Jamaica
        /// </summary>
        msoLanguageIDEnglishJamaica = 8201,
        /// <summary>  
        /// English_NewZealand
        /// </summary>
        msoLanguageIDEnglishNewZealand = 5129,
        /// <summary>  
        /// English_Philippines
        /// </summary>
        msoLanguageIDEnglishPhilippines = 13321,
        /// <summary>  
        /// English_SouthAfrica
        /// </summary>
        msoLanguageIDEnglishSouthAfrica = 7177,
        /// <summary>  
        /// English_TrinidadTobago
        /// </summary>
        msoLanguageIDEnglishTrinidadTobago = 11273,
        /// <summary>  
        /// English_UK
        /// </summary>
        msoLanguageIDEnglishUK = 2057,
        /// <summary>  
        /// English_US
        /// </summary>
        msoLanguageIDEnglishUS = 1033,
        /// <summary>  
        /// English_Zimbabwe
        /// </summary>
        msoLanguageIDEnglishZimbabwe = 12297,
        /// <summary>  
        /// Estonian
        /// </summary>
        msoLanguageIDEstonian = 1061,
        /// <summary>  
        /// Faeroese
        /// </summary>
        msoLanguageIDFaeroese = 1080,
        /// <summary>  
        /// Farsi
        /// </summary>
        msoLanguageIDFarsi = 1065,
        /// <summary>  
        /// Filipino
        /// </summary>
        msoLanguageIDFilipino = 1124,
        /// <summary>  
        /// Finnish
        /// </summary>
        msoLanguageIDFinnish = 1035,
        /// <summary>  
        /// French_Cameroon
        /// </summary>
        msoLanguageIDFrenchCameroon = 11276,
        /// <summary>  
        /// French_Canadian
        /// </summary>
        msoLanguageIDFrenchCanadian = 3084,
        /// <summary>  
        /// French_Cote d Ivoire
        /// </summary>
        msoLanguageIDFrenchCotedIvoire = 12300,
        /// <summary>  
        /// French
        /// </summary>
        msoLanguageIDFrench = 1036,
        /// <summary>  
        /// French_Haiti
        /// </summary>
        msoLanguageIDFrenchHaiti = 15372,
        /// <summary>  
        /// French_Luxembourg
        /// </summary>
        msoLanguageIDFrenchLuxembourg = 5132,
        /// <summary>  
        /// French_Mali
        /// </summary>
        msoLanguageIDFrenchMali = 13324,
        /// <summary>  
        /// French_Monaco
        /// </summary>
        msoLanguageIDFrenchMonaco = 6156,
        /// <summary>  
        /// French_Morocco
        /// </summary>
        msoLanguageIDFrenchMorocco = 14348,
        /// <summary>  
        /// French_Reunion
        /// </summary>
        msoLanguageIDFrenchReunion = 8204,
        /// <summary>  
        /// French_Senegal
        /// </summary>
        msoLanguageIDFrenchSenegal = 10252,
        /// <summary>  
        /// French_Swiss
        /// </summary>
        msoLanguageIDSwissFrench = 4108,
        /// <summary>  
        /// French West Indies
        /// </summary>
        msoLanguageIDFrenchWestIndies = 7180,
        /// <summary>  
        /// French_Zaire
        /// </summary>
        msoLanguageIDFrenchZaire = 9228,
        /// <summary>  
        /// French_CongoDRC
        /// </summary>
        msoLanguageIDFrenchCongoDRC = 9228,
        /// <summary>  
        /// Frisian_Netherlands
        /// </summary>
        msoLanguageIDFrisianNetherlands = 1122,
        /// <summary>  
        /// Fulfulde
        /// </summary>
        msoLanguageIDFulfulde = 1127,
        /// <summary>  
        /// Gaelic Ireland
        /// </summary>
        msoLanguageIDGaelicIreland = 2108,
        /// <summary>  
        /// Gaelic Scotland
        /// </summary>
        msoLanguageIDGaelicScotland = 1084,
        /// <summary>  
        /// Galician
        /// </summary>
        msoLanguageIDGalician = 1110,
        /// <summary>  
        /// Georgian
        /// </summary>
        msoLanguageIDGeorgian = 1079,
        /// <summary>  
        /// German_Austria
        /// </summary>
        msoLanguageIDGermanAustria = 3079,
        /// <summary>  
        /// German
        /// </summary>
        msoLanguageIDGerman = 1031,
        /// <summary>  
        /// German_Liechtenstein
        /// </summary>
        msoLanguageIDGermanLiechtenstein = 5127,
        /// <summary>  
        /// German_Luxembourg
        /// </summary>
        msoLanguageIDGermanLuxembourg = 4103,
        /// <summary>  
        /// German_Swiss
        /// </summary>
        msoLanguageIDSwissGerman = 2055,
        /// <summary>  
        /// Greek
        /// </summary>
        msoLanguageIDGreek = 1032,
        /// <summary>  
        /// Guarani
        /// </summary>
        msoLanguageIDGuarani = 1140,
        /// <summary>  
        /// Gujarati
        /// </summary>
        msoLanguageIDGujarati = 1095,
        /// <summary>  
        /// Hausa
        /// </summary>
        msoLanguageIDHausa = 1128,
        /// <summary>  
        /// Hawaiian
        /// </summary>
        msoLanguageIDHawaiian = 1141,
        /// <summary>  
        /// Hebrew
        /// </summary>
        msoLanguageIDHebrew = 1037,
        /// <summary>  
        /// Hindi
        /// </summary>
        msoLanguageIDHindi = 1081,
        /// <summary>  
        /// Hungarian
        /// </summary>
        msoLanguageIDHungarian = 1038,
        /// <summary>  
        /// Ibibio
        /// </summary>
        msoLanguageIDIbibio = 1129,
        /// <summary>  
        /// Icelandic
        /// </summary>
        msoLanguageIDIcelandic = 1039,
        /// <summary>  
        /// Igbo
        /// </summary>
        msoLanguageIDIgbo = 1136,
        /// <summary>  
        /// Indonesian
        /// </summary>
        msoLanguageIDIndonesian = 1057,
        /// <summary>  
        /// Inuktitut
        /// </summary>
        msoLanguageIDInuktitut = 1117,
        /// <summary>  
        /// Italian
        /// </summary>
        msoLanguageIDItalian = 1040,
        /// <summary>  
        /// Italian_Swiss
        /// </summary>
        msoLanguageIDSwissItalian = 2064,
        /// <summary>  
        /// Japanese
        /// </summary>
        msoLanguageIDJapanese = 1041,
        /// <summary>  
        /// Kannada
        /// </summary>
        msoLanguageIDKannada = 1099,
        /// <summary>  
        /// Kanuri
        /// </summary>
        msoLanguageIDKanuri = 1137,
        /// <summary>  
        /// Kashmiri
        /// </summary>
        msoLanguageIDKashmiri = 1120,
        /// <summary>  
        /// Kashmiri_Devanagari
        /// </summary>
        msoLanguageIDKashmiriDevanagari = 2144,
        /// <summary>  
        /// Kazakh
        /// </summary>
        msoLanguageIDKazakh = 1087,
        /// <summary>  
        /// Khmer
        /// </summary>
        msoLanguageIDKhmer = 1107,
        /// <summary>  
        /// Kirghiz
        /// </summary>
        msoLanguageIDKirghiz = 1088,
        /// <summary>
        /// This is an alias of msoLanguageIDKirghiz with the same value, 1088. A value of 1088 may
        /// print under either name.
        /// </summary>
        msoLanguageIDKyrgyz = 1088,
        /// <summary>  
        /// Konkani
        /// </summary>
        msoLanguageIDKonkani = 1111,
        /// <summary>  
        /// Korean
        /// </summary>
        msoLanguageIDKorean = 1042,
        /// <summary>  
        /// Lao
        /// </summary>
        msoLanguageIDLao = 1108,
        /// <summary>  
        /// Latin
        /// </summary>
        msoLanguageIDLatin = 1142,
        /// <summary>  
        /// Latvian
        /// </summary>
        msoLanguageIDLatvian = 1062,
        /// <summary>  
        /// Lithuanian
        /// </summary>
        msoLanguageIDLithuanian = 1063,
        /// <summary>  
        /// FYROM Macedonian
        /// </summary>
        msoLanguageIDMacedonianFYROM = 1071,
        /// <summary>  
        /// FYROM Macedonian
        /// </summary>
        msoLanguageIDMacedonian = 1071,
        /// <summary>  
        /// Malayalam
        /// </summary>
        msoLanguageIDMalayalam = 1100,
        /// <summary>  
        /// Malaysian
        /// </summary>
        msoLanguageIDMalaysian = 1086,
        /// <summary>  
        /// Malay_BruneiDarussalam
        /// </summary>
        msoLanguageIDMalayBruneiDarussalam = 2110,
        /// <summary>  
        /// Maltese
        /// </summary>
        msoLanguageIDMaltese = 1082,
        /// <summary>  
        /// Manipuri
        /// </summary>
        msoLanguageIDManipuri = 1112,
        /// <summary>  
        /// Maori
        /// </summary>
        msoLanguageIDMaori = 1153,
        /// <summary>  
        /// Marathi
        /// </summary>
        msoLanguageIDMarathi = 1102,
        /// <summary>  
        /// Sutu
        /// </summary>
        msoLanguageIDSutu = 1072,
        /// <summary>  
        /// Mongolian
        /// </summary>
        msoLanguageIDMongolian = 1104,
        /// <summary>  
        /// Nepali
        /// </summary>
        msoLanguageIDNepali = 1121,
        /// <summary>  
        /// Norwegian_Bokmol
        /// </summary>
        msoLanguageIDNorwegianBokmol = 1044,
        /// <summary>  
        /// Norwegian_Nynorsk
        /// </summary>
        msoLanguageIDNorwegianNynorsk = 2068,
        /// <summary>  
        /// Oriya
        /// </summary>
        msoLanguageIDOriya = 1096,
        /// <summary>  
        /// Oromo
        /// </summary>
        msoLanguageIDOromo = 1138,
        /// <summary>  
        /// Pashto
        /// </summary>
        msoLanguageIDPashto = 1123,
        /// <summary>  
        /// Polish
        /// </summary>
        msoLanguageIDPolish = 1045,
        /// <summary>  
        /// Portuguese_Brazil
        /// </summary>
        msoLanguageIDBrazilianPortuguese = 1046,
        /// <summary>  
        /// Portuguese
        /// </summary>
        msoLanguageIDPortuguese = 2070,
        /// <summary>  
        /// Punjabi
        /// </summary>
        msoLanguageIDPunjabi = 1094,
        /// <summary>  
        /// Quechua_Bolivia
        /// </summary>
        msoLanguageIDQuechuaBolivia = 1131,
        /// <summary>  
        /// Quechua_Ecuador
        /// </summary>
        msoLanguageIDQuechuaEcuador = 2155,
        /// <summary>  
        /// Quechua_Peru
        /// </summary>
        msoLanguageIDQuechuaPeru = 3179,
        /// <summary>  
        /// Romansh
        /// </summary>
        msoLanguageIDRhaetoRomanic = 1047,
        /// <summary>  
        /// Romanian_Moldova
        /// </summary>
        msoLanguageIDRomanianMoldova = 2072,
        /// <summary>  
        /// Romanian
        /// </summary>
        msoLanguageIDRomanian = 1048,
        /// <summary>  
        /// Russian_Moldova
        /// </summary>
        msoLanguageIDRussianMoldova = 2073,
        /// <summary>  
        /// Russian
        /// </summary>
        msoLanguageIDRussian = 1049,
        /// <summary>  
        /// Sami Lappish
        /// </summary>
        msoLanguageIDSamiLappish = 1083,
        /// <summary>  
        /// Sanskrit
        /// </summary>
        msoLanguageIDSanskrit = 1103,
        /// <summary>  
        /// Sepedi
        /// </summary>
        msoLanguageIDSepedi = 1132,
        /// <summary>  
        /// Serbian_BosniaHerzegovina_Cyrillic
        /// </summary>
        msoLanguageIDSerbianBosniaHerzegovinaCyrillic = 7194,
        /// <summary>  
        /// Serbian_BosniaHerzegovina_Latin
        /// </summary>
        msoLanguageIDSerbianBosniaHerzegovinaLatin = 6170,
        /// <summary>  
        /// Serbian_Cyrillic
        /// </summary>
        msoLanguageIDSerbianCyrillic = 3098,
        /// <summary>  
        /// Serbian_Latin
        /// </summary>
        msoLanguageIDSerbianLatin = 2074,
        /// <summary>  
        /// Southern Sotho
        /// </summary>
        msoLanguageIDSesotho = 1072,
        /// <summary>  
        /// Sindhi
        /// </summary>
        msoLanguageIDSindhi = 1113,
        /// <summary>  
        /// Sindhi_Pakistan
        /// </summary>
        msoLanguageIDSindhiPakistan = 2137,
        /// <summary>  
        /// Sinhalese
        /// </summary>
        msoLanguageIDSinhalese = 1115,
        /// <summary>  
        /// Slovak
        /// </summary>
        msoLanguageIDSlovak = 1051,
        /// <summary>  
        /// Slovenian
        /// </summary>
        msoLanguageIDSlovenian = 1060,
        /// <summary>  
        /// Somali
        /// </summary>
        msoLanguageIDSomali = 1143,
        /// <summary>  
        /// Sorbian
        /// </summary>
        msoLanguageIDSorbian = 1070,
        /// <summary>  
        /// Spanish_Argentina
        /// </summary>
        msoLanguageIDSpanishArgentina = 11274,
        /// <summary>  
        /// Spanish_Bolivia
        /// </summary>
        msoLanguageIDSpanishBolivia = 16394,
        /// <summary>  
        /// Spanish_Chile
        /// </summary>
        msoLanguageIDSpanishChile = 13322,
        /// <summary>  
        /// Spanish_Colombia
        /// </summary>
        msoLanguageIDSpanishColombia = 9226,
        /// <summary>  
        /// Spanish_CostaRica
        /// </summary>
        msoLanguageIDSpanishCostaRica = 5130,
        /// <summary>  
        /// Spanish_DominicanRepublic
        /// </summary>
        msoLanguageIDSpanishDominicanRepublic = 7178,
        /// <summary>  
        /// Spanish_Ecuador
        /// </summary>
        msoLanguageIDSpanishEcuador = 12298,
        /// <summary>  
        /// Spanish_ElSalvador
        /// </summary>
        msoLanguageIDSpanishElSalvador = 17418,
        /// <summary>  
        /// Spanish_Guatemala
        /// </summary>
        msoLanguageIDSpanishGuatemala = 4106,
        /// <summary>  
        /// Spanish_Honduras
        /// </summary>
        msoLanguageIDSpanishHonduras = 18442,
        /// <summary>  
        /// Spanish_Mexico
        /// </summary>
        msoLanguageIDMexicanSpanish = 2058,
        /// <summary>  
        /// Spanish_Nicaragua
        /// </summary>
        msoLanguageIDSpanishNicaragua = 19466,
        /// <summary>  
        /// Spanish_Panama
        /// </summary>
        msoLanguageIDSpanishPanama = 6154,
        /// <summary>  
        /// Spanish_Paraguay
        /// </summary>
        msoLanguageIDSpanishParaguay = 15370,
        /// <summary>  
        /// Spanish_Peru
        /// </summary>
        msoLanguageIDSpanishPeru = 10250,
        /// <summary>  
        /// Spanish_PuertoRico
        /// </summary>
        msoLanguageIDSpanishPuertoRico = 20490,
        /// <summary>  
        /// Spanish_Modern
        /// </summary>
        msoLanguageIDSpanishModernSort = 3082,
        /// <summary>  
        /// Spanish
        /// </summary>
        msoLanguageIDSpanish = 1034,
        /// <summary>  
        /// Spanish_Uruguay
        /// </summary>
        msoLanguageIDSpanishUruguay = 14346,
        /// <summary>  
        /// Spanish_Venezuela
        /// </summary>
        msoLanguageIDSpanishVenezuela = 8202,
        /// <summary>  
        /// Swahili
        /// </summary>
        msoLanguageIDSwahili = 1089,
        /// <summary>  
        /// Swedish_Finland
        /// </summary>
        msoLanguageIDSwedishFinland = 2077,
        /// <summary>  
        /// Swedish
        /// </summary>
        msoLanguageIDSwedish = 1053,
        /// <summary>  
        /// Syriac
        /// </summary>
        msoLanguageIDSyriac = 1114,
        /// <summary>  
        /// Tajik
        /// </summary>
        msoLanguageIDTajik = 1064,
        /// <summary>  
        /// Tamazight
        /// </summary>
        msoLanguageIDTamazight = 1119,
        /// <summary>  
        /// Tamazight_Latin
        /// </summary>
        msoLanguageIDTamazightLatin = 2143,
        /// <summary>  
        /// Tamil
        /// </summary>
        msoLanguageIDTamil = 1097,
        /// <summary>  
        /// Tatar
        /// </summary>
        msoLanguageIDTatar = 1092,
        /// <summary>  
        /// Telugu
        /// </summary>
        msoLanguageIDTelugu = 1098,
        /// <summary>  
        /// Thai
        /// </summary>
        msoLanguageIDThai = 1054,
        /// <summary>  
        /// Tibetan
        /// </summary>
        msoLanguageIDTibetan = 1105,
        /// <summary>  
        /// Tigrigna_Eritrea
        /// </summary>
        msoLanguageIDTigrignaEritrea = 2163,
        /// <summary>  
        /// Tigrigna_Ethiopic
        /// </summary>
        msoLanguageIDTigrignaEthiopic = 1139,
        /// <summary>  
        /// Tsonga
        /// </summary>
        msoLanguageIDTsonga = 1073,
        /// <summary>  
        /// Tswana
        /// </summary>
        msoLanguageIDTswana = 1074,
        /// <summary>  
        /// Turkish
        /// </summary>
        msoLanguageIDTurkish = 1055,
        /// <summary>  
        /// Turkmen
        /// </summary>
        msoLanguageIDTurkmen = 1090,
        /// <summary>  
        /// Ukrainian
        /// </summary>
        msoLanguageIDUkrainian = 1058,
        /// <summary>  
        /// Urdu
        /// </summary>
        msoLanguageIDUrdu = 1056,
        /// <summary>  
        /// Uzbek_Cyrillic
        /// </summary>
        msoLanguageIDUzbekCyrillic = 2115,
        /// <summary>  
        /// Uzbek_Latin
        /// </summary>
        msoLanguageIDUzbekLatin = 1091,
        /// <summary>  
        /// Venda
        /// </summary>
        msoLanguageIDVenda = 1075,
        /// <summary>  
        /// Vietnamese
        /// </summary>
        msoLanguageIDVietnamese = 1066,
        /// <summary>  
        /// Welsh
        /// </summary>
        msoLanguageIDWelsh = 1106,
        /// <summary>  
        /// Xhosa
        /// </summary>
        msoLanguageIDXhosa = 1076,
        /// <summary>  
        /// Yi
        /// </summary>
        msoLanguageIDYi = 1144,
        /// <summary>  
        /// Yiddish
        /// </summary>
        msoLanguageIDYiddish = 1085,
        /// <summary>  
        /// Yoruba
        /// </summary>
        msoLanguageIDYoruba = 1130,
        /// <summary>  
        /// Zulu
        /// </summary>
        msoLanguageIDZulu = 1077
    }
}
