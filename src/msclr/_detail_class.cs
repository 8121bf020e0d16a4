/*
 * Holds one non-null static string, taken from the nested struct, and one null static string.
 */
namespace msclr
{
    /// @internal
    internal struct _detail_class
    {
        /// @internal
        public static string _safe_true = dummy_struct.dummy_string;

        /// @internal
        public static string _safe_false = null;

        public struct dummy_struct
        {
            public static readonly string dummy_string = "";
        }
    }
}
