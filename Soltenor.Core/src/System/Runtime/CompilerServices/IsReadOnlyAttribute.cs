namespace System.Runtime.CompilerServices
{
    // This attribute lets the compiler differentiate methods overloads if their signatures differ only because a struct in the signature is annotated with 'in'
    internal sealed class IsReadOnlyAttribute : Attribute
    {
        /// <summary>
        /// The compiler looks this attribute up by name in this namespace when the framework lacks
        /// it.
        /// </summary>
        public IsReadOnlyAttribute()
        {

        }
    }
}
