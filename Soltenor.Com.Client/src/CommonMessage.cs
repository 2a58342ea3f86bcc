/*
 * Defines None, a protocol-buffers lite message with no fields, and its builder, for calls whose
 * request or reply carries no data. A builder shares a read-only instance until its first change,
 * when PrepareBuilder swaps in a private copy. Every ParseFrom goes through a fresh builder whose
 * MergeFrom hands each tag to ParseUnknownField. Common supplies an empty extension hook and the
 * Descriptor that None's static constructor reads.
 */
using pb = global::Google.ProtocolBuffers;
namespace Soltenor.Com.Client {
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public static class Common {
    #region Extension registration
    public static void RegisterAllExtensions(pb::ExtensionRegistry registry) {
    }
    #endregion
    #region Static variables
    internal static readonly object Descriptor;
    #endregion
  }
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class None : pb::GeneratedMessageLite<None, None.Builder> {
    private None() { }
    /// <summary>
    /// Shared frozen instance; new builders start from it, and MergeFrom returns early when handed
    /// this exact reference.
    /// </summary>
    private static readonly None defaultInstance = new None().MakeReadOnly();
    /// <summary>
    /// Both arrays are empty since None has no fields, so a binary search by field name always
    /// misses and named input goes to ParseUnknownField.
    /// </summary>
    private static readonly string[] _noneFieldNames = new string[] {  };
    private static readonly uint[] _noneFieldTags = new uint[] {  };
    
    public static None DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override None DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override None ThisMessage {
      get { return this; }
    }

    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// Emits no bytes; reading SerializedSize only fills its memo.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _noneFieldNames;
    }

    /// <summary>
    /// -1 means not yet computed; the first read stores 0.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// All None instances hash alike, consistent with Equals treating any two of them as equal.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Any None equals any other None; null or another type compares unequal.
    /// </summary>
    public override bool Equals(object obj) {
      None other = obj as None;
      if (other == null) return false;

      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
    }
    
    /// <summary>
    /// Each ParseFrom and ParseDelimitedFrom overload merges the input into a new builder and calls
    /// BuildParsed; the delimited forms first read a length prefix.
    /// </summary>
    public static None ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static None ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static None ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static None ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static None ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static None ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static None ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static None ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static None ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static None ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    private None MakeReadOnly() {
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(None prototype) {
      return new Builder(prototype);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<None, Builder> {
      /// <summary>
      /// True while result may be shared with others (the default instance or a prototype), so it
      /// must be copied before any change.
      /// </summary>
      private bool resultIsReadOnly;
      private None result;

      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(None cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write: the first mutating call replaces a shared result with a new None and merges
      /// the old values in; later calls reuse the private copy.
      /// </summary>
      private None PrepareBuilder() {
        if (resultIsReadOnly) {
          None original = result;
          result = new None();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override None MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A read-only result can be shared by both builders; a private one is copied so neither
      /// builder sees the other's changes.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }

      public override None DefaultInstanceForType {
        get { return global::Soltenor.Com.Client.None.DefaultInstance; }
      }
      
      /// <summary>
      /// Marks the result read-only so any later change through this builder copies it rather than
      /// altering the message already returned.
      /// </summary>
      public override None BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is None) {
          return MergeFrom((None) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(None other) {
        // Merging the default instance is a no-op and skips the copy; any other None still
        // triggers PrepareBuilder though there is nothing to merge.
        if (other == global::Soltenor.Com.Client.None.DefaultInstance) return this;
        PrepareBuilder();
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      /// <summary>
      /// Reads until ReadTag reports end of input or an end-group tag is seen; returning on
      /// end-group lets an enclosing group reader resume. A zero tag with a name comes from input
      /// that names fields and is looked up in the two arrays, which must stay sorted and aligned.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_noneFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _noneFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch (tag) {
            case 0: {
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
          }
        }
        

        return this;
      }
    }
    static None() {
      object.ReferenceEquals(global::Soltenor.Com.Client.Common.Descriptor, null);
    }
  }
  
  #endregion
  
}
