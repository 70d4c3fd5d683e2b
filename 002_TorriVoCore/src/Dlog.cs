namespace TorriVo.Core
{
    /// <summary>
    /// Debug logging class
    /// </summary>
    public static class Dlog
    {
        // ReSharper disable UnusedMember.Global
        public static void Info(object obj)
        {

        }

        /// <summary>
        /// All three methods are intentionally empty, so log calls cost nothing and produce no
        /// output.
        /// </summary>
        public static void Warning(object obj)
        {

        }

        public static void Error(object obj)
        {

        }
        // ReSharper restore UnusedMember.Global
    }
}
