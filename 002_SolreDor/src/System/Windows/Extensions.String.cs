namespace System.Windows
{ 
    /// <summary>
    /// Provides extensions to the String
    /// </summary>
    public static partial class Extensions
    {
        public static bool Contains(this String self, string value, StringComparison comparison)
        {
            // An empty value always matches, since IndexOf returns zero for it.
            return self.IndexOf(value, comparison) >= 0;
        }
    }
}
