/*
 * Gives callers one emptiness test for strings; for example, both null and " \t" give true.
 */
namespace AlleRel.Common
{
    public static class DataValid
    {
        // null、空串或只有空白都视为空
        public static bool IsNull(string value)
        {
            return string.IsNullOrWhiteSpace(value);
        }
    }
}
