/*
 * String names of XML attributes, plus a small holder that pairs a ParamId with int Value and
 * Program numbers.
 */
namespace Elvifen.P5.Plugin.Parameters.Constants
{
    
    public static class P5XmlAttributes
    {

        #region XML tags

        
        /// <summary>
        /// These are static fields and not constants, so every user reads the current field value
        /// at run time.
        /// </summary>
        public static string Id = "id";

        public static string ModeId = "modeId";

        public static string LocalizerKey = "localizerKey";

        public static string Type = "type";

        public static string ParameterId = "parameterId";
        

        public static string Value = "value";

        #endregion XML tags
    }

    public class Parameter
    {
        public ParamId ParamId { get; set; }
        
        public int Value { get; set; }

        public int Program { get; set; }
    }
}
