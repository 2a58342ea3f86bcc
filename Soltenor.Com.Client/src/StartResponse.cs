/*
 * Defines StartResponse, a protocol-buffers lite message with one repeated int32 field, languageId
 * (field number 1), and its builder. MakeReadOnly locks the list of a built message, and a builder
 * shares a read-only result until PrepareBuilder copies it on the first change. Parsing merges
 * input into a new builder and calls BuildParsed; the serialized size is computed once and
 * memoized.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using scg = global::System.Collections.Generic;
namespace Soltenor.Com.Client {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class StartResponse : pb::GeneratedMessageLite<StartResponse, StartResponse.Builder> {
    private StartResponse() { }
    private static readonly StartResponse defaultInstance = new StartResponse().MakeReadOnly();
    /// <summary>
    /// Sorted field names aligned with their wire tags; tag 8 is field 1 with varint wire type, (1
    /// &lt;&lt; 3) | 0.
    /// </summary>
    private static readonly string[] _startResponseFieldNames = new string[] { "languageId" };
    private static readonly uint[] _startResponseFieldTags = new uint[] { 8 };
    
    public static StartResponse DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override StartResponse DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override StartResponse ThisMessage {
      get { return this; }
    }

    public const int LanguageIdFieldNumber = 1;
    /// <summary>
    /// MakeReadOnly freezes this list, so a built message's values cannot be changed afterwards.
    /// </summary>
    private pbc::PopsicleList<int> languageId_ = new pbc::PopsicleList<int>();
    public scg::IList<int> LanguageIdList {
      get { return pbc::Lists.AsReadOnly(languageId_); }
    }
    public int LanguageIdCount {
      get { return languageId_.Count; }
    }
    /// <summary>
    /// index must lie in 0 to LanguageIdCount - 1, or the list indexer throws.
    /// </summary>
    public int GetLanguageId(int index) {
      return languageId_[index];
    }
    
    public override bool IsInitialized {
      get {
        return true;
      }
    }
    
    /// <summary>
    /// An empty list writes nothing; otherwise each value is written with its own field 1 tag
    /// (unpacked), the same layout SerializedSize counts.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _startResponseFieldNames;
      if (languageId_.Count > 0) {
        output.WriteInt32Array(1, field_names[0], languageId_);
      }
    }

    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        // Sum of varint sizes plus one tag byte per element, e.g. languageId [1, 300, -1] gives 1
        // + 2 + 10 = 13 data bytes plus 3 tag bytes, total 16; negatives take 10 bytes.
        size = 0;
        {
          int dataSize = 0;
          foreach (int element in LanguageIdList) {
            dataSize += pb::CodedOutputStream.ComputeInt32SizeNoTag(element);
          }
          size += dataSize;
          size += 1 * LanguageIdList.Count;
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// XOR of element values over the type hash: equal lists hash alike, but order is ignored, so
    /// [1, 2] and [2, 1] hash the same.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      foreach(int i in languageId_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    /// <summary>
    /// Equal only when both lists hold the same values in the same order.
    /// </summary>
    public override bool Equals(object obj) {
      StartResponse other = obj as StartResponse;
      if (other == null) return false;
      if (languageId_.Count != other.languageId_.Count) { return false; }
      for (int ix=0; ix < languageId_.Count; ix++) {
        if (!languageId_[ix].Equals(other.languageId_[ix])) return false;
      }
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("languageId", languageId_, writer);
    }
    
    /// <summary>
    /// Each parse overload merges into a new builder and calls BuildParsed; the delimited forms
    /// read a length prefix first.
    /// </summary>
    public static StartResponse ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static StartResponse ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static StartResponse ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static StartResponse ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static StartResponse ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static StartResponse ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static StartResponse ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static StartResponse ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static StartResponse ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static StartResponse ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Freezes the list; BuildPartial calls this before returning the message.
    /// </summary>
    private StartResponse MakeReadOnly() {
      languageId_.MakeReadOnly();
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(StartResponse prototype) {
      return new Builder(prototype);
    }

    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<StartResponse, Builder> {
      /// <summary>
      /// True while result is shared (the default instance, a prototype, or a message already
      /// built), so changes must copy it first.
      /// </summary>
      private bool resultIsReadOnly;
      private StartResponse result;

      protected override Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(StartResponse cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write: on the first change a new message replaces the shared one and the old
      /// values are merged in, e.g. CreateBuilder(prototype) copies the prototype's ids only when
      /// first modified.
      /// </summary>
      private StartResponse PrepareBuilder() {
        if (resultIsReadOnly) {
          StartResponse original = result;
          result = new StartResponse();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override StartResponse MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A read-only result is shared by the clone; a private one is merged into a new builder so
      /// the two don't share a mutable list.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }

      public override StartResponse DefaultInstanceForType {
        get { return global::Soltenor.Com.Client.StartResponse.DefaultInstance; }
      }
      
      /// <summary>
      /// After this the builder treats result as read-only, so further changes copy it instead of
      /// altering the returned message.
      /// </summary>
      public override StartResponse BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is StartResponse) {
          return MergeFrom((StartResponse) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      /// <summary>
      /// Appends rather than replaces, e.g. [1, 2] merged with [3] gives [1, 2, 3]; the default
      /// instance returns before any copy.
      /// </summary>
      public override Builder MergeFrom(StartResponse other) {
        if (other == global::Soltenor.Com.Client.StartResponse.DefaultInstance) return this;
        PrepareBuilder();
        if (other.languageId_.Count != 0) {
          result.languageId_.Add(other.languageId_);
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      /// <summary>
      /// Loops until ReadTag reports end of input or an end-group tag, which returns so an
      /// enclosing group reader can continue. A zero tag with a field name comes from input that
      /// names fields, and is mapped through the sorted, aligned name and tag arrays; unknown names
      /// and numbers go to ParseUnknownField.
      /// </summary>
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(StartResponse._startResponseFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = StartResponse._startResponseFieldTags[field_ordinal];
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
            // Tag 8 is one unpacked varint and tag 10, (1 << 3) | 2, a length-delimited packed
            // run; ReadInt32Array appends either form to the list.
            case 8:
            case 10: {
              input.ReadInt32Array(tag, field_name, result.languageId_);
              break;
            }
          }
        }
        

        return this;
      }

      /// <summary>
      /// Goes through PrepareBuilder, so the returned list is this builder's own copy and edits to
      /// it change only the message being built.
      /// </summary>
      public pbc::IPopsicleList<int> LanguageIdList {
        get { return PrepareBuilder().languageId_; }
      }
      public int LanguageIdCount {
        get { return result.LanguageIdCount; }
      }
      public int GetLanguageId(int index) {
        return result.GetLanguageId(index);
      }
      /// <summary>
      /// Replaces an existing element; index must be below LanguageIdCount.
      /// </summary>
      public Builder SetLanguageId(int index, int value) {
        PrepareBuilder();
        result.languageId_[index] = value;
        return this;
      }
      public Builder AddLanguageId(int value) {
        PrepareBuilder();
        result.languageId_.Add(value);
        return this;
      }
      public Builder AddRangeLanguageId(scg::IEnumerable<int> values) {
        PrepareBuilder();
        result.languageId_.Add(values);
        return this;
      }
      public Builder ClearLanguageId() {
        PrepareBuilder();
        result.languageId_.Clear();
        return this;
      }
    }
    static StartResponse() {
      object.ReferenceEquals(global::Soltenor.Com.Client.WordSpelling.Descriptor, null);
    }
  }
  
  #endregion
  
}
