/*
 * Translates between product identifiers and model numbers and sorts products into families, all
 * from fixed string tables. GetDefaultModelNumber looks a product up in ProductDefaultModelMap.
 * UnifyProductIdentifierModelNumberValues uses that lookup and GetFusionModelNumberBase to rewrite
 * a PBBDeviceInfo in place, and GetProductFamily classifies an identifier through an explicit
 * switch. Lookups are exact and case-sensitive, and unknown product identifiers make both the
 * lookup and the family switch throw.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Pritatro.Common.Communication.CommonUtil;
using Pritatro.Common.CustomException;

namespace Pritatro.Common.Communication
{
    public static class ModelConverters
    {
        private static class ModelNumberConst
        {
            public const string LEX755__T8167A = "T8167A";
            public const string LEXL10__HK2056A = "HK2056A";
            public const string LEXL10g__HK2064A = "HK2064A";
            public const string LEXM20__F0050A = "F0050A";
            public const string LEXL10i__T4104A_T4105A_T4106A = "T4104A/T4105A/T4106A";
            public const string LEXL10ig__T4107A_T4108A_T4109A = "T4107A/T4108A/T4109A";
            public const string TMLM30__F0055A = "F0055A";
            public const string Si300__HK2061A = "HK2061A";
            public const string Si500__HK2062A = "HK2062A";
            public const string Si500__N7001 = "N7001";
            public const string LTTS_TAB16_CAS = "LTTS-TAB16-CAS";
            public const string LEX_F10 = "LEX F10";
            public const string LEX_L11 = "LEX L11";
            public const string Si700_N7002 = "N7002";
        };
        private static class ProductIdConst
        {
            public const string LEX_755 = "LEX755";
            public const string LEX_L10 = "LEX L10";
            public const string LEX_L10g = "LEX L10g";
            public const string LRX_L30 = "LRX L30";
            public const string LEX_M20 = "LEX M20";
            public const string LEX_L10i = "LEX L10i";
            public const string LEX_L10ig = "LEX L10ig";
            public const string TML_M30 = "TML M30";
            public const string SI_300 = "Si300";
            public const string SI_500 = "Si500";
            public const string LTTS_TAB16_CAS = "LTTS-TAB16-CAS";
            public const string LEX_F10 = "LEX F10";
            public const string LEX_L11 = "LEX L11";
            public const string SI_700 = "Si700";
        };
        /// <summary>
        /// Maps a product identifier to its default model number. LRX L30 has no entry, so it gets
        /// a family but no default model, and Si500 defaults to HK2062A rather than N7001.
        /// </summary>
        private static readonly Dictionary<string, string> ProductDefaultModelMap = new Dictionary<string, string>()
        {
            {ProductIdConst.LEX_755, ModelNumberConst.LEX755__T8167A},
            {ProductIdConst.LEX_L10, ModelNumberConst.LEXL10__HK2056A},
            {ProductIdConst.LEX_L10g, ModelNumberConst.LEXL10g__HK2064A},
            {ProductIdConst.LEX_L10i, ModelNumberConst.LEXL10i__T4104A_T4105A_T4106A},
            {ProductIdConst.LEX_L10ig, ModelNumberConst.LEXL10ig__T4107A_T4108A_T4109A},
            {ProductIdConst.LEX_M20, ModelNumberConst.LEXM20__F0050A},
            {ProductIdConst.TML_M30, ModelNumberConst.TMLM30__F0055A},
            {ProductIdConst.LTTS_TAB16_CAS, ModelNumberConst.LTTS_TAB16_CAS},
            {ProductIdConst.LEX_F10, ModelNumberConst.LEX_F10},
            {ProductIdConst.SI_300, ModelNumberConst.Si300__HK2061A},
            {ProductIdConst.SI_500, ModelNumberConst.Si500__HK2062A},
            {ProductIdConst.LEX_L11, ModelNumberConst.LEX_L11},
            {ProductIdConst.SI_700, ModelNumberConst.Si700_N7002},
        };

        
        /// <summary>
        /// Throws CommonException for an identifier missing from the map, e.g. LRX L30, or lex l10
        /// with the wrong case; a null identifier makes the dictionary itself throw.
        /// </summary>
        public static string GetDefaultModelNumber(string productIdentifier)
        {
            if (!ProductDefaultModelMap.ContainsKey(productIdentifier))
            {
                throw new CommonException(string.Format("Model not supported ({0})", productIdentifier));
            }
            return ProductDefaultModelMap[productIdentifier];
        }

        /// <summary>
        /// The checks run in order and the first match wins. A ProductIdentifier equal to HK2062A,
        /// or starting with N7001 or N7002, is rewritten to Si500 or Si700 with the matching model
        /// number, overwriting any model number already set. Otherwise only a missing model number
        /// is filled from the default map, e.g. Si500 gives HK2062A, and an unknown identifier then
        /// throws. ProductIdentifier must not be null, since the regex match throws on null.
        /// </summary>
        public static void UnifyProductIdentifierModelNumberValues(PBBDeviceInfo pbbDeviceInfo)
        {
            if (pbbDeviceInfo.ProductIdentifier == ModelNumberConst.Si500__HK2062A)
            {
                pbbDeviceInfo.ProductIdentifier = ProductIdConst.SI_500;
                pbbDeviceInfo.ModelNumber = ModelNumberConst.Si500__HK2062A;
            }
            else if (GetFusionModelNumberBase(pbbDeviceInfo.ProductIdentifier) == ModelNumberConst.Si500__N7001)
            {
                pbbDeviceInfo.ProductIdentifier = ProductIdConst.SI_500;
                pbbDeviceInfo.ModelNumber = ModelNumberConst.Si500__N7001;
            }
            else if (GetFusionModelNumberBase(pbbDeviceInfo.ProductIdentifier) == ModelNumberConst.Si700_N7002)
            {
                pbbDeviceInfo.ProductIdentifier = ProductIdConst.SI_700;
                pbbDeviceInfo.ModelNumber = ModelNumberConst.Si700_N7002;
            }
            else if (pbbDeviceInfo.ModelNumber == null)
            {
                pbbDeviceInfo.ModelNumber = GetDefaultModelNumber(pbbDeviceInfo.ProductIdentifier);
            }
        }

        /// <summary>
        /// Returns the first five characters when the string opens with one letter and four digits,
        /// else null. N7002A gives N7002, while Si500 and HK2062A give null because their second
        /// character is not a digit. A null argument throws.
        /// </summary>
        public static string GetFusionModelNumberBase(string modelNo)
        {
            Regex pattern = new Regex(@"^[a-zA-Z]{1}[0-9]{4}");
            Match match = pattern.Match(modelNo);
            if (match.Success)
            {
                return match.Value;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Matches the exact identifier string. LRX L30 is the only charger, every other known
        /// identifier is a radio, and anything else, null included, throws NotSupportedException.
        /// </summary>
        public static ProductFamily GetProductFamily(string productId)
        {
            ProductFamily returnValue;
            switch (productId)
            {
                case ProductIdConst.LEX_755:
                case ProductIdConst.LEX_L10:
                case ProductIdConst.LEX_L10g:
                case ProductIdConst.TML_M30:
                case ProductIdConst.LEX_M20:
                case ProductIdConst.LEX_L10i:
                case ProductIdConst.LEX_L10ig:
                case ProductIdConst.SI_300:
                case ProductIdConst.SI_500:
                case ProductIdConst.LTTS_TAB16_CAS:
                case ProductIdConst.LEX_F10:
                case ProductIdConst.LEX_L11:
                case ProductIdConst.SI_700:
                    returnValue = ProductFamily.RADIO;
                    break;
                case ProductIdConst.LRX_L30:
                    returnValue = ProductFamily.CHARGER;
                    break;
                default:
                    throw new NotSupportedException("Not supported Product Identifier");
            }
            return returnValue;
        }
    }
}
