/*
 * Defines an immutable response message with a required boolean Correct and a repeated list of
 * string Suggestions, along with its Builder. The Builder holds an instance that may be shared and
 * copies it on the first change. BuildPartial marks that instance read-only and freezes its
 * suggestions list, so the built message cannot change. Parsing reads field 1 as a varint under
 * tag 8 and appends every tag-18 string to the list. Writing emits each suggestion as its own
 * tag-18 entry. All static ParseFrom overloads route through a new Builder and BuildParsed.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
using Soltenor.Com.Client;
namespace Soltenor.Com.Client {
  #region Messages
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class CheckResponse : pb::GeneratedMessageLite<CheckResponse, CheckResponse.Builder> {
    private CheckResponse() { }
    private static readonly CheckResponse defaultInstance = new CheckResponse().MakeReadOnly();
    /// <summary>
    /// Ordinal sort order is required by the binary search in MergeFrom; the indexes line up with
    /// _checkResponseFieldTags.
    /// </summary>
    private static readonly string[] _checkResponseFieldNames = new string[] { "correct", "suggestions" };
    /// <summary>
    /// 8 = 1&lt;&lt;3|0 for the varint bool, and 18 = 2&lt;&lt;3|2 for each length-delimited
    /// string.
    /// </summary>
    private static readonly uint[] _checkResponseFieldTags = new uint[] { 8, 18 };
    
    public static CheckResponse DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override CheckResponse DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override CheckResponse ThisMessage {
      get { return this; }
    }
    
    public const int CorrectFieldNumber = 1;
    private bool hasCorrect;
    private bool correct_;
    public bool HasCorrect {
      get { return hasCorrect; }
    }
    public bool Correct {
      get { return correct_; }
    }
    
    public const int SuggestionsFieldNumber = 2;
    /// <summary>
    /// Can change only while a Builder owns it; MakeReadOnly freezes it once the message is built.
    /// </summary>
    private pbc::PopsicleList<string> suggestions_ = new pbc::PopsicleList<string>();
    /// <summary>
    /// Wraps the list read-only, so code holding the message cannot add entries through this
    /// property.
    /// </summary>
    public scg::IList<string> SuggestionsList {
      get { return pbc::Lists.AsReadOnly(suggestions_); }
    }
    public int SuggestionsCount {
      get { return suggestions_.Count; }
    }
    /// <summary>
    /// The index goes straight to the list, so an index out of range throws as it would on any
    /// list.
    /// </summary>
    public string GetSuggestions(int index) {
      return suggestions_[index];
    }
    
    /// <summary>
    /// Only Correct is required; an empty suggestions list still counts as initialized.
    /// </summary>
    public override bool IsInitialized {
      get {
        if (!hasCorrect) return false;
        return true;
      }
    }
    
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _checkResponseFieldNames;
      if (hasCorrect) {
        output.WriteBool(1, field_names[0], Correct);
      }
      // An empty list writes nothing; otherwise each string is written under tag 18, with its own
      // copy of the tag.
      if (suggestions_.Count > 0) {
        output.WriteStringArray(2, field_names[1], suggestions_);
      }
    }
    
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasCorrect) {
          size += pb::CodedOutputStream.ComputeBoolSize(1, Correct);
        }
        {
          // Each element counts a length varint plus its UTF-8 bytes, then one tag byte because
          // tag 18 fits in one byte. Example with Correct true and suggestions "cat" and "cot":
          // field 1 costs 2 bytes, the strings cost 4 + 4 data bytes plus 2 tag bytes = 10, and
          // the total is 12.
          int dataSize = 0;
          foreach (string element in SuggestionsList) {
            dataSize += pb::CodedOutputStream.ComputeStringSizeNoTag(element);
          }
          size += dataSize;
          size += 1 * suggestions_.Count;
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// XOR over the suggestions ignores their order and lets equal pairs cancel, so ["a","a"]
    /// hashes like an empty list. Equals still compares in order, so equal messages always get
    /// equal hashes.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasCorrect) hash ^= correct_.GetHashCode();
      foreach(string i in suggestions_)
        hash ^= i.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      CheckResponse other = obj as CheckResponse;
      if (other == null) return false;
      if (hasCorrect != other.hasCorrect || (hasCorrect && !correct_.Equals(other.correct_))) return false;
      // The lists must match in length and element by element, order included.
      if(suggestions_.Count != other.suggestions_.Count) return false;
      for (int ix=0; ix < suggestions_.Count; ix++)
        if (!suggestions_[ix].Equals(other.suggestions_[ix])) return false;
      return true;
    }
    
    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("correct", hasCorrect, correct_, writer);
      PrintField("suggestions", suggestions_, writer);
    }

    /// <summary>
    /// Each overload merges into a fresh Builder and finishes with BuildParsed, which fails when
    /// Correct is absent.
    /// </summary>
    public static CheckResponse ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static CheckResponse ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static CheckResponse ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static CheckResponse ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static CheckResponse ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static CheckResponse ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Expects a varint length prefix in front of the message bytes.
    /// </summary>
    public static CheckResponse ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static CheckResponse ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static CheckResponse ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static CheckResponse ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Freezing the list is what makes a built message immutable; later changes through a Builder
    /// go to a copy.
    /// </summary>
    private CheckResponse MakeReadOnly() {
      suggestions_.MakeReadOnly();
      return this;
    }
    
    public static CheckResponse.Builder CreateBuilder() { return new CheckResponse.Builder(); }
    public override CheckResponse.Builder ToBuilder() { return CreateBuilder(this); }
    public override CheckResponse.Builder CreateBuilderForType() { return new CheckResponse.Builder(); }
    public static CheckResponse.Builder CreateBuilder(CheckResponse prototype) {
      return new CheckResponse.Builder(prototype);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<CheckResponse, Builder> {
      /// <summary>
      /// True while result may be shared with the default instance, a prototype or a built message;
      /// every setter goes through PrepareBuilder so that it copies result first.
      /// </summary>
      private bool resultIsReadOnly;
      private CheckResponse result;
      protected override CheckResponse.Builder ThisBuilder {
        get { return this; }
      }
      public Builder() {
        result = CheckResponse.DefaultInstance;
        resultIsReadOnly = true;
      }
      internal Builder(CheckResponse cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }
      
      /// <summary>
      /// On the first change, swaps in a new instance with its own empty list and clears the flag
      /// so the nested MergeFrom skips this step. It then copies Correct and all suggestions over.
      /// </summary>
      private CheckResponse PrepareBuilder() {
        if (resultIsReadOnly) {
          CheckResponse original = result;
          result = new CheckResponse();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override CheckResponse MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Drops back to the shared default without allocating; the next change will copy it.
      /// </summary>
      public override CheckResponse.Builder Clear() {
        result = CheckResponse.DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A private result is copied so that the clone and this builder never edit the same list.
      /// </summary>
      public override CheckResponse.Builder Clone() {
        if (resultIsReadOnly) {
          return new CheckResponse.Builder(result);
        } else {
          return new CheckResponse.Builder().MergeFrom(result);
        }
      }
      
      public override CheckResponse DefaultInstanceForType {
        get { return global::Soltenor.Com.Client.CheckResponse.DefaultInstance; }
      }
      
      /// <summary>
      /// Freezes and returns the current result; a result that is already read-only is returned as
      /// it is.
      /// </summary>
      public override CheckResponse BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override CheckResponse.Builder MergeFrom(pb::IMessageLite other) {
        if (other is CheckResponse) {
          return MergeFrom((CheckResponse) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override CheckResponse.Builder MergeFrom(CheckResponse other) {
        // Skipped by reference because the default instance carries no fields.
        if (other == global::Soltenor.Com.Client.CheckResponse.DefaultInstance) return this;
        PrepareBuilder();
        if (other.HasCorrect) {
          Correct = other.Correct;
        }
        // Suggestions are appended, not replaced: a builder holding ["a"] merged with ["b"] ends
        // with ["a","b"]. Correct is overwritten only when it is set in other.
        if (other.suggestions_.Count != 0) {
          result.suggestions_.Add(other.suggestions_);
        }
        return this;
      }
      
      public override CheckResponse.Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      public override CheckResponse.Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // A tag of 0 that comes with a name is resolved through the sorted names array to 8 or
          // 18; names not found there are skipped as unknown fields.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_checkResponseFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _checkResponseFieldTags[field_ordinal];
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
              // An end-group tag ends this message when it is being read as a group nested in
              // another message.
              if (pb::WireFormat.IsEndGroupTag(tag)) {
                return this;
              }
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              break;
            }
            case 8: {
              // The read's success flag becomes the presence flag; a later field 1 overwrites an
              // earlier one.
              result.hasCorrect = input.ReadBool(ref result.correct_);
              break;
            }
            case 18: {
              // Appends to the existing list, so strings from several tag-18 entries, or from an
              // earlier merge, accumulate.
              input.ReadStringArray(tag, field_name, result.suggestions_);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasCorrect {
        get { return result.hasCorrect; }
      }
      public bool Correct {
        get { return result.Correct; }
        set { SetCorrect(value); }
      }
      public Builder SetCorrect(bool value) {
        PrepareBuilder();
        result.hasCorrect = true;
        result.correct_ = value;
        return this;
      }
      public Builder ClearCorrect() {
        PrepareBuilder();
        result.hasCorrect = false;
        result.correct_ = false;
        return this;
      }
      
      /// <summary>
      /// Forces a private copy and then returns the builder's live list, so edits made through it
      /// change the message being built directly.
      /// </summary>
      public pbc::IPopsicleList<string> SuggestionsList {
        get { return PrepareBuilder().suggestions_; }
      }
      public int SuggestionsCount {
        // Reads result without calling PrepareBuilder, so counting never triggers a copy.
        get { return result.SuggestionsCount; }
      }
      public string GetSuggestions(int index) {
        return result.GetSuggestions(index);
      }
      public Builder SetSuggestions(int index, string value) {
        // Rejects null before copying or writing anything.
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.suggestions_[index] = value;
        return this;
      }
      public Builder AddSuggestions(string value) {
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.suggestions_.Add(value);
        return this;
      }
      /// <summary>
      /// Appends the values after any suggestions already present, keeping their order.
      /// </summary>
      public Builder AddRangeSuggestions(scg::IEnumerable<string> values) {
        PrepareBuilder();
        result.suggestions_.Add(values);
        return this;
      }
      /// <summary>
      /// Empties only the builder's private copy; a message that was already built keeps its frozen
      /// list.
      /// </summary>
      public Builder ClearSuggestions() {
        PrepareBuilder();
        result.suggestions_.Clear();
        return this;
      }
    }
    /// <summary>
    /// Reads WordSpelling.Descriptor only to make WordSpelling's static initialization run before
    /// this type is used; the result of the comparison is discarded.
    /// </summary>
    static CheckResponse() {
      object.ReferenceEquals(global::Soltenor.Com.Client.WordSpelling.Descriptor, null);
    }
  }
  
  #endregion
  
}
