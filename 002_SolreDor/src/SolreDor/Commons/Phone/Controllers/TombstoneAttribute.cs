using System;

namespace SolreDor.Commons.Phone.Controllers
{
    /// <summary>
    /// This marks properties to keep across tombstoning. A property can be marked once, and it is
    /// not inherited.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public class TombstoneAttribute : Attribute
    {
    }
}
