/*
 * Defines an immutable request message that holds a required integer LanguageId and a required
 * string Word, along with the Builder that constructs and parses it. Values enter through the
 * Builder's setters or through its MergeFrom loop over a coded input stream. BuildPartial then
 * hands out the Builder's instance and marks it read-only, so the next change copies it first.
 * Field 1 is written as a varint under tag 8 and field 2 as a length-delimited string under tag
 * 18. Every static ParseFrom overload runs a fresh Builder through MergeFrom and then BuildParsed.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
using Soltenor.Com.Client;
namespace Soltenor.Com.Client {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class CheckRequest : pb::GeneratedMessageLite<CheckRequest, CheckRequest.Builder> {
    private CheckRequest() { }
    /// <summary>
    /// One shared empty instance: the Builder starts from it, Clear returns to it, and MergeFrom
    /// recognises it by reference and skips it.
    /// </summary>
    private static readonly CheckRequest defaultInstance = new CheckRequest().MakeReadOnly();
    /// <summary>
    /// Must stay in ordinal sort order because MergeFrom binary-searches it by field name; each
    /// index matches the tag at the same index in _checkRequestFieldTags.
    /// </summary>
    private static readonly string[] _checkRequestFieldNames = new string[] { "languageId", "word" };
    /// <summary>
    /// A tag is the field number shifted left three bits plus the wire type: 1&lt;&lt;3|0 = 8 for
    /// the varint LanguageId, and 2&lt;&lt;3|2 = 18 for the length-delimited Word.
    /// </summary>
    private static readonly uint[] _checkRequestFieldTags = new uint[] { 8, 18 };
    
    public static CheckRequest DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override CheckRequest DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override CheckRequest ThisMessage {
      get { return this; }
    }
    
    public const int LanguageIdFieldNumber = 1;
    /// <summary>
    /// The presence flag is kept apart from the value, so an explicitly set 0 can be told apart
    /// from an unset field.
    /// </summary>
    private bool hasLanguageId;
    private int languageId_;
    public bool HasLanguageId {
      get { return hasLanguageId; }
    }
    public int LanguageId {
      get { return languageId_; }
    }
    
    public const int WordFieldNumber = 2;
    private bool hasWord;
    private string word_ = "";
    public bool HasWord {
      get { return hasWord; }
    }
    public string Word {
      get { return word_; }
    }
    
    /// <summary>
    /// Both fields are required: a message missing either one reports false here, and BuildParsed
    /// rejects it during parsing.
    /// </summary>
    public override bool IsInitialized {
      get {
        if (!hasLanguageId) return false;
        if (!hasWord) return false;
        return true;
      }
    }
    
    /// <summary>
    /// Only fields whose presence flag is set are written, and they are written in field-number
    /// order.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _checkRequestFieldNames;
      if (hasLanguageId) {
        output.WriteInt32(1, field_names[0], LanguageId);
      }
      if (hasWord) {
        output.WriteString(2, field_names[1], Word);
      }
    }
    
    /// <summary>
    /// -1 means not yet computed; the first read of SerializedSize caches the total here.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        // Example with LanguageId 5 and Word "cat": field 1 costs 1 tag byte plus 1 varint byte =
        // 2; field 2 costs 1 tag byte, 1 length byte and 3 UTF-8 bytes = 5; the total is 7.
        size = 0;
        if (hasLanguageId) {
          size += pb::CodedOutputStream.ComputeInt32Size(1, LanguageId);
        }
        if (hasWord) {
          size += pb::CodedOutputStream.ComputeStringSize(2, Word);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// Mixes in only the fields that are present, which keeps it consistent with Equals, where
    /// unset fields count as equal whatever value they store.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasLanguageId) hash ^= languageId_.GetHashCode();
      if (hasWord) hash ^= word_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      CheckRequest other = obj as CheckRequest;
      if (other == null) return false;
      // Presence must match on both sides, and the values are compared only when the field is set.
      if (hasLanguageId != other.hasLanguageId || (hasLanguageId && !languageId_.Equals(other.languageId_))) return false;
      if (hasWord != other.hasWord || (hasWord && !word_.Equals(other.word_))) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("languageId", hasLanguageId, languageId_, writer);
      PrintField("word", hasWord, word_, writer);
    }

    /// <summary>
    /// Each overload merges the input into a new Builder and then calls BuildParsed, which fails
    /// when a required field is absent.
    /// </summary>
    public static CheckRequest ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static CheckRequest ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static CheckRequest ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static CheckRequest ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static CheckRequest ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static CheckRequest ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Reads a varint length prefix first and then only that many bytes, so several messages can
    /// follow one another in a single stream.
    /// </summary>
    public static CheckRequest ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static CheckRequest ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static CheckRequest ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static CheckRequest ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Nothing needs freezing, because both fields are a value type and an immutable string.
    /// </summary>
    private CheckRequest MakeReadOnly() {
      return this;
    }
    
    public static CheckRequest.Builder CreateBuilder() { return new CheckRequest.Builder(); }
    public override CheckRequest.Builder ToBuilder() { return CreateBuilder(this); }
    public override CheckRequest.Builder CreateBuilderForType() { return new CheckRequest.Builder(); }
    public static CheckRequest.Builder CreateBuilder(CheckRequest prototype) {
      return new CheckRequest.Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<CheckRequest, Builder> {
      /// <summary>
      /// True while result may be shared, as the default instance, a prototype or an already built
      /// message; any mutation must copy it first.
      /// </summary>
      private bool resultIsReadOnly;
      private CheckRequest result;
      protected override CheckRequest.Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = CheckRequest.DefaultInstance;
        resultIsReadOnly = true;
      }
      /// <summary>
      /// Shares the prototype without copying it; the copy is deferred until the first change.
      /// </summary>
      internal Builder(CheckRequest cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// Copy-on-write step: swaps in a fresh instance, clears the flag before MergeFrom so the
      /// nested PrepareBuilder call does nothing, and then copies the old fields across.
      /// </summary>
      private CheckRequest PrepareBuilder() {
        if (resultIsReadOnly) {
          CheckRequest original = result;
          result = new CheckRequest();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override CheckRequest MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      public override CheckRequest.Builder Clear() {
        result = CheckRequest.DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A shared result can simply be shared again; a private result is copied so the two builders
      /// never alter the same instance.
      /// </summary>
      public override CheckRequest.Builder Clone() {
        if (resultIsReadOnly) {
          return new CheckRequest.Builder(result);
        } else {
          return new CheckRequest.Builder().MergeFrom(result);
        }
      }
      
      public override CheckRequest DefaultInstanceForType {
        get { return global::Soltenor.Com.Client.CheckRequest.DefaultInstance; }
      }
      
      /// <summary>
      /// Marks result read-only and returns it, so a later setter copies it instead of changing the
      /// message already handed out.
      /// </summary>
      public override CheckRequest BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override CheckRequest.Builder MergeFrom(pb::IMessageLite other) {
        if (other is CheckRequest) {
          return MergeFrom((CheckRequest) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override CheckRequest.Builder MergeFrom(CheckRequest other) {
        // The default instance has no fields set, so merging it changes nothing.
        if (other == global::Soltenor.Com.Client.CheckRequest.DefaultInstance) return this;
        PrepareBuilder();
        // Only fields that are set in other overwrite; its unset fields leave the builder's values
        // as they are.
        if (other.HasLanguageId) {
          LanguageId = other.LanguageId;
        }
        if (other.HasWord) {
          Word = other.Word;
        }
        return this;
      }
      
      public override CheckRequest.Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      public override CheckRequest.Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        // Loops until ReadTag reports the end of input, handling one field per pass.
        while (input.ReadTag(out tag, out field_name)) {
          // A tag of 0 that comes with a name means the input identified the field by name; the
          // name is mapped to its numeric tag through the sorted names array, and unmatched names
          // are skipped as unknown.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_checkRequestFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _checkRequestFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          switch(tag) {
            case 0: {
              throw pb::InvalidProtocolBufferException.InvalidTag();
            }
            default: {
              // An end-group tag ends this message when it is being read as a group inside another
              // message.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              // Any other tag is an unknown field and is skipped.
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 8: {
              // The read's success flag becomes the presence flag; if field 1 appears twice, the
              // later value overwrites the earlier one.
              result.hasLanguageId = input.ReadInt32(ref result.languageId_);
              break;
            }
            case 18: {
              result.hasWord = input.ReadString(ref result.word_);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasLanguageId {
        get { return result.hasLanguageId; }
      }
      public int LanguageId {
        get { return result.LanguageId; }
        set { SetLanguageId(value); }
      }
      public Builder SetLanguageId(int value) {
        PrepareBuilder();
        result.hasLanguageId = true;
        result.languageId_ = value;
        return this;
      }
      public Builder ClearLanguageId() {
        PrepareBuilder();
        result.hasLanguageId = false;
        // Restores the default value as well as clearing the flag, so the getter reads 0 again.
        result.languageId_ = 0;
        return this;
      }
      
      public bool HasWord {
        get { return result.hasWord; }
      }
      public string Word {
        get { return result.Word; }
        set { SetWord(value); }
      }
      public Builder SetWord(string value) {
        // Rejects null before any copy is made, so a failed call leaves the builder untouched.
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasWord = true;
        result.word_ = value;
        return this;
      }
      public Builder ClearWord() {
        PrepareBuilder();
        result.hasWord = false;
        result.word_ = "";
        return this;
      }
    }
    /// <summary>
    /// Reads WordSpelling.Descriptor only to make WordSpelling's static initialization run before
    /// this type is used; the result of the comparison is discarded.
    /// </summary>
    static CheckRequest() {
      object.ReferenceEquals(global::Soltenor.Com.Client.WordSpelling.Descriptor, null);
    }
  }
  
  #endregion
  
}
