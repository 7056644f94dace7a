using System;

namespace Elvifen.P5.Plugin
{
    /// <summary>
    /// Marks code that coverage leaves out; unlike the BCL attribute, it may stand on enums too.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, Inherited = false)]
    public sealed class ExcludeFromCodeCoverageAttribute : Attribute
    {
    }
}
