/*
 * Shared read-only codes, with languages in lowercase and countries in uppercase.
 */
namespace TorriVo.Core
{
    public static class Lang
    {
        public static readonly string En = "en";
        public static readonly string De = "de";
        public static readonly string Ru = "ru";
    }
    
    public static class Country
    {
        public static readonly string De = "DE";
        public static readonly string Ru = "RU";
        public static readonly string Us = "US";
    }
}
