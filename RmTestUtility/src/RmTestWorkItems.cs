/*
 * Defines the string and integer constants used to tag tests with property keys, platform ("Pac")
 * values, modes, categories, priorities, a timeout and a code base, plus two marker attributes for
 * methods. Combined values are built by joining single names with "&", so one string can name
 * several targets. The classes share no state and need no call order; every member is a const or
 * an attribute with no logic.
 */
using System;

namespace RmTestUtility
{

    /// <summary>
    /// These are property key names, not values. The keys Pac, NeedPhysicalDevice and Mode share
    /// their names with the PacValues, NeedPhysicalDeviceValues and ModeValues classes below.
    /// </summary>
    public static class TestPropertys
    {
        public const string NeedPhysicalDevice = "NeedPhysicalDevice";
        public const string Pac = "Pac";
        public const string Mode = "Mode";
        /// <summary>
        /// The key's text is "Cost", not "TimeCost", so any lookup by string must use "Cost".
        /// </summary>
        public const string TimeCost = "Cost";

    }

    /// <summary>
    /// Single names are joined with "&amp;" in a fixed order (ASTRO, PBB, PCR, Converged). Two
    /// strings with the same parts in a different order are not equal as strings.
    /// </summary>
    public static class PacValues
    {

        public const string ASTRO = "ASTRO";
        public const string PBB = "PBB";
        /// <summary>
        /// Converged is declared further down, which is allowed because C# const fields may refer
        /// to one another in any textual order. The result is "PBB&amp;Converged".
        /// </summary>
        public const string PBB_Converged = PBB + "&" + Converged;

        public const string ASTRO_PBB_Converged = ASTRO + "&" + PBB + "&" + Converged;

        public const string ASTRO_Converged = ASTRO + "&" + Converged;
        public const string PCR = "PCR";
        public const string ASTRO_PCR = ASTRO + "&" + PCR;

        /// <summary>
        /// Evaluates to "ASTRO&amp;PCR&amp;Converged". Converged is still read from its declaration
        /// below.
        /// </summary>
        public const string ASTRO_PCR_Converged = ASTRO + "&" + PCR + "&" + Converged;
        public const string Converged = "Converged";
        /// <summary>
        /// Joins all four single names into "ASTRO&amp;PBB&amp;PCR&amp;Converged".
        /// </summary>
        public const string All = ASTRO + "&" + PBB + "&" + PCR + "&" + Converged;

    }

    public static class NeedPhysicalDeviceValues
    {

        /// <summary>
        /// These are kept as strings so they match the other property values. "True" and "False"
        /// are also exactly what bool.ToString() returns.
        /// </summary>
        public const string True = "True";
        public const string False = "False";

    }


    /// <summary>
    /// Nested static classes group the category strings by kind, so they are written as
    /// TestAttributes.TestType.UnitTest, TestAttributes.Pac.PCR and so on.
    /// </summary>
    public static class TestAttributes
    {
        public static class TestType
        {
            public const string UnitTest = "UnitTest";
            public const string GatedTest = "GatedTest";
            public const string PostCheckinTest = "PostCheckinTest";
            public const string NeedsConnectedDevice = "NeedsConnectedDevice";

        }

        /// <summary>
        /// Astro is spelled "Astro" here but "ASTRO" in PacValues, so a case-sensitive comparison
        /// between the two sets will not match. Paradise has no counterpart in PacValues.
        /// </summary>
        public static class Pac
        {
            public const string Astro = "Astro";
            public const string PCR = "PCR";
            public const string PBB = "PBB";
            public const string Paradise = "Paradise";

        }


        /// <summary>
        /// Feature which be supported on astro and pbb.
        /// </summary>
        public static class Feature
        {
            /// <summary>
            /// Feature names are plain single strings; none are joined with "&amp;".
            /// </summary>
            public const string Si500Refresh = "Si500Refresh";
        }

    }

    /// <summary>
    /// For action filter
    /// </summary>
    public static class ModeValues
    {
        public const string Template = "Template";
        public const string Configuration = "Configuration";
        /// <summary>
        /// Built by the same "&amp;" joining as PacValues, giving "Template&amp;Configuration".
        /// </summary>
        public const string Both = Template + "&" + Configuration;
    }

    /// <summary>
    /// Marker attribute with no data. It may be placed only on methods and at most once per method,
    /// and Inherited = false means an overriding method does not carry it.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class PreActionMethodAttribute : Attribute
    {
        public PreActionMethodAttribute() : base()
        {
        }
    }


    /// <summary>
    /// Same usage rules as PreActionMethodAttribute: methods only, once per method, not inherited
    /// by overrides.
    /// </summary>
    [System.AttributeUsage(AttributeTargets.Method, Inherited = false, AllowMultiple = false)]
    public sealed class PostActionMethodAttribute : Attribute
    {
        public PostActionMethodAttribute() : base()
        {
        }
    }

    /// <summary>
    /// Marked Obsolete with no message, so any use of these constants raises a deprecation warning.
    /// </summary>
    [Obsolete]
    public static class OwnerValues
    {
        public const string GaoWayne = "Sample Owner01-OWN001";
        public const string GuoJian = "Sample Owner02-OWN002";
        public const string HuangTingmou = "Sample Owner03-OWN003";
        public const string LiYongfang = "Sample Owner04-OWN004";
        public const string ShangZhihui = "Sample Owner05-OWN005";
        public const string ZhaoMeng = "Sample Owner06-OWN006";
        public const string XuYuan = "Sample Owner07-OWN007";
        public const string ZhaoShuhang = "Sample Owner08-OWN008";
        public const string YeTimothy = "Sample Owner09-OWN009";
        public const string HuangJie = "Sample Owner10-OWN010";
        public const string YuanJack = "Sample Owner11-OWN011";
        public const string LiangHaitao = "Sample Owner12-OWN012";
        public const string LiaoYongAn = "Sample Owner13-OWN013";
        public const string LiYang = "Sample Owner14-OWN014";
        public const string LiBin = "Sample Owner15-OWN015";
        public const string MengXi = "Sample Owner16-OWN016";
        public const string Dengjincheng = "Sample Owner17-OWN017";
        public const string ZhangHong = "Sample Owner18-OWN018";
        public const string RickYang = "Sample Owner19-OWN019";
        public const string ZhangChunsheng = "Sample Owner20-OWN020";
        public const string WangAiqing = "Sample Owner21-OWN021";
        public const string Wenbin = "Sample Owner22-OWN022";
        public const string ForestAiste = "Sample Owner23-OWN023";
        public const string NiMike = "Sample Owner24-OWN024";
        public const string YanLi = "Sample Owner25-OWN025";
        public const string ChenQiaoHui = "Sample Owner26-OWN026";
        public const string HuangHeqing = "Sample Owner27-OWN027";
        public const string PhilZhou = "Sample Owner28-OWN028";
        public const string ZhuJie = "Sample Owner29-OWN029";
        public const string WangBruce = "Sample Owner30-OWN030";
        public const string JackJia = "Sample Owner31-OWN031";
        public const string JoeZhou = "Sample Owner32-OWN032";
        public const string Bert = "Sample Owner33-OWN033";
        public const string LiBin_WDGK73 = "Sample Owner34-OWN034";
        public const string Shuming = "Sample Owner35-OWN035";
        public const string WangHongwei = "Sample Owner36-OWN036";
        public const string Tophy = "Sample Owner37";
        public const string Niyanka = "Sample Owner38-OWN038";
        public const string Marc = "Sample Owner39-OWN039";
        public const string Alan = "Sample Owner40-OWN040";
        public const string Normarie = "Sample Owner41-OWN041";
        public const string LiangSubin = "Sample Owner42-OWN042";
        public const string Shaohua = "Sample Owner43-OWN043";
        public const string LeiYang = "Sample Owner44-OWN044";
        public const string Xuemin = "Sample Owner45-OWN045";
        public const string FuDonglin = "Sample Owner46-OWN046";
        public const string WangWeiming = "Sample Owner47-OWN047";
        public const string MattIdzik = "Sample Owner48-OWN048";
        public const string XiaohuiZhou = "Sample Owner49-OWN049";
        public const string MarkGuo = "Sample Owner50-OWN050";
        public const string MoDaniel = "Sample Owner51-OWN051";
        public const string YuanrouMa = "Sample Owner52-OWN052";
        public const string HongweiYang = "Sample Owner53-OWN053";
        public const string Shanfeng = "Sample Owner54-OWN054";
        public const string XiuCheng = "Sample Owner55-OWN055";
        public const string Christina = "Sample Owner56-OWN056";
        public const string Yinhui = "Sample Owner57-OWN057";
        public const string Zhoufa = "Sample Owner58-OWN058";
        public const string PawelGorszczak = "Sample Owner59-OWN059";
        public const string TomaszPierog = "Sample Owner60-OWN060";
        public const string MarekWilkosz = "Sample Owner61-OWN061";
    }

    public static class PriorityValues
    {
        /// <summary>
        /// The levels run from 1 to 6 with no gaps, one per name, in the order declared.
        /// </summary>
        public const int Critical = 1;
        public const int Major = 2;
        public const int Average = 3;
        public const int Minor = 4;
        public const int Exception = 5;
        public const int Unstable = 6;
    }

    public static class TimeoutValue
    {
        /// <summary>
        /// The product is 240000. Read as milliseconds, this is four minutes.
        /// </summary>
        public const int BaseTimeSpan = 4 * 60 * 1000;
    }

    public static class CodeBaseValues
    {
        /// <summary>
        /// The code base label is the string "R2.0".
        /// </summary>
        public const string R2_0 = "R2.0";
    }
}
