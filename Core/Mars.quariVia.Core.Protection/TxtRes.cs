namespace Mars.quariVia.Core.Protection
{
    /// <summary>
    /// Texts of the licence protection.
    /// </summary>
    public static class TxtRes
    {
        /// <summary>
        /// Drawn across pictures made in demo mode; {0} is the product name.
        /// </summary>
        public const string DemoText = "{0} - DEMO VERSION";
    }
}
