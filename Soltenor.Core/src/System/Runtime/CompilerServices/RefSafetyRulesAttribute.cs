namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Indicates which version of C#-specific ref safety rules was used when compiling a module.
    /// </summary>
    [AttributeUsage(AttributeTargets.Module, AllowMultiple = false, Inherited = false)]
    internal sealed partial class RefSafetyRulesAttribute : Attribute
    {
        /// <summary>
        /// The compiler emits this attribute on the module and supplies the rules version as the
        /// argument.
        /// </summary>
        public RefSafetyRulesAttribute(int version)
        {
            Version = version;
        }
    }
}
