namespace TelsaTo
{
    public static class StringExtensions
    {
        /// <summary>
        /// The number the text holds, 0 when it holds none.
        /// </summary>
        public static int ToInt(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? result : 0;
        }

        /// <summary>
        /// A setting as an ERP field value: a number when it is one, the text otherwise.
        /// </summary>
        public static object ToLanrivoVal(this string value)
        {
            int result;
            return int.TryParse(value, out result) ? (object)result : value;
        }
    }
}
