namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// The single-byte form applies one flag to the whole annotated type. The array form gives one
    /// flag per position in a nested or generic type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.GenericParameter, AllowMultiple = false, Inherited = false)]
    internal sealed class NullableAttribute : Attribute
    {
        public readonly byte[] NullableFlags;

        public NullableAttribute(byte value)
        {
            NullableFlags = new byte[] { value };
        }

        public NullableAttribute(byte[] value)
        {
            NullableFlags = value;
        }
    }
}

namespace Microsoft.CodeAnalysis
{
    using System;

    /// <summary>
    /// The presence of this attribute indicates that an embeddable construct 
    /// has been embedded into the current assembly from another assembly.
    /// </summary>
    /// <remarks>
    /// This type can appear in the type list in an ALink manifest.
    /// </remarks>
    internal sealed class EmbeddedAttribute : Attribute
    {
    }

}
