namespace Microsoft.CodeAnalysis
{
    /// <summary>
	/// Indicates that the decorated item should not be exposed outside its containing
	/// assembly. Used to work-around the inability to declare items internal when
	/// exposing them to parameters in public methods.
	/// </summary>	
    internal sealed class EmbeddedAttribute : System.Attribute
    {
        /// <summary>
        /// The compiler marks its own generated attributes with this one and finds it by name.
        /// </summary>
        public EmbeddedAttribute()
        {
        }
    }
}
