namespace System.Windows
{ 
    /// <summary>
    /// Provides extensions to the Object
    /// </summary>
    public static partial class Extensions
    {
        /// <summary>
        /// Determines whether the object is not null
        /// </summary>
        /// <param name="me"></param>
        /// <returns></returns>
        public static bool IsNotNull(this Object me)
        {
            // The comparison is on object, so it is a reference test and ignores any operator
            // overloads.
            return !(me == null);
        }
    }
}
