/*
 * Defines an echo message with one optional string field and three ways to move calls by method
 * name. EchoResponse holds the field and serializes and parses it. Its nested Builder fills it
 * using copy-on-write. TestService is the caller-side proxy: each typed method passes its name
 * string, the request and a fresh EchoResponse builder to an IRpcDispatch, such as
 * ClientDispatcher. Dispatch maps those name strings back onto an ITestService implementation.
 * ServerStub parses the request from a coded input stream and then forwards it to an IRpcDispatch.
 */
using pb = global::Google.ProtocolBuffers;
using pbc = global::Google.ProtocolBuffers.Collections;
using pbd = global::Google.ProtocolBuffers.Descriptors;
using scg = global::System.Collections.Generic;
namespace Soltenor.Com.Shmeme {
  
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public sealed class EchoResponse : pb::GeneratedMessageLite<EchoResponse, EchoResponse.Builder> {
    private static readonly EchoResponse defaultInstance = new EchoResponse().MakeReadOnly();
    /// <summary>
    /// MergeFrom looks names up here with Array.BinarySearch, so the entries must stay sorted
    /// ordinally and line up index by index with the tags array.
    /// </summary>
    private static readonly string[] _echoResponseFieldNames = new string[] { "echo" };
    /// <summary>
    /// A protobuf tag is (field number &lt;&lt; 3) | wire type; field 1 with wire type 2
    /// (length-delimited) gives (1 &lt;&lt; 3) | 2 = 10.
    /// </summary>
    private static readonly uint[] _echoResponseFieldTags = new uint[] { 10 };
    
    public const int EchoFieldNumber = 1;
    /// <summary>
    /// Presence is tracked apart from the value, so an empty echo that was set differs from one
    /// that was never set.
    /// </summary>
    private bool hasEcho;
    private string echo_ = "";
    
    private EchoResponse() { }

    public static EchoResponse DefaultInstance {
      get { return defaultInstance; }
    }
    
    public override EchoResponse DefaultInstanceForType {
      get { return DefaultInstance; }
    }
    
    protected override EchoResponse ThisMessage {
      get { return this; }
    }
    
    public bool HasEcho {
      get { return hasEcho; }
    }
    public string Echo {
      get { return echo_; }
    }
    
    /// <summary>
    /// A message without echo reports itself as not initialized, so the field behaves as required
    /// even though it is stored as optional.
    /// </summary>
    public override bool IsInitialized {
      get {
        if (!hasEcho) return false;
        return true;
      }
    }
    
    /// <summary>
    /// The field is written only when present; an absent echo adds no bytes.
    /// </summary>
    public override void WriteTo(pb::ICodedOutputStream output) {
      int size = SerializedSize;
      string[] field_names = _echoResponseFieldNames;
      if (hasEcho) {
        output.WriteString(1, field_names[0], Echo);
      }
    }
    
    /// <summary>
    /// -1 means the size is not yet computed; a computed size of 0 (no echo) is cached like any
    /// other.
    /// </summary>
    private int memoizedSerializedSize = -1;
    public override int SerializedSize {
      get {
        int size = memoizedSerializedSize;
        if (size != -1) return size;
        
        size = 0;
        if (hasEcho) {
          // The size counts the tag, the length prefix and the UTF-8 bytes; for "hi" that is 1 + 1
          // + 2 = 4.
          size += pb::CodedOutputStream.ComputeStringSize(1, Echo);
        }
        memoizedSerializedSize = size;
        return size;
      }
    }
    
    /// <summary>
    /// The string is hashed only when present, matching Equals, which ignores echo_ when hasEcho is
    /// false.
    /// </summary>
    public override int GetHashCode() {
      int hash = GetType().GetHashCode();
      if (hasEcho) hash ^= echo_.GetHashCode();
      return hash;
    }
    
    public override bool Equals(object obj) {
      EchoResponse other = obj as EchoResponse;
      if (other == null) return false;
      // Two messages that both lack echo are equal whatever their echo_ fields hold.
      if (hasEcho != other.hasEcho || (hasEcho && !echo_.Equals(other.echo_))) return false;
      return true;
    }

    public override void PrintTo(global::System.IO.TextWriter writer) {
      PrintField("echo", hasEcho, echo_, writer);
    }
    
    /// <summary>
    /// Each ParseFrom overload starts from a new builder, merges the input and finishes with
    /// BuildParsed.
    /// </summary>
    public static EchoResponse ParseFrom(pb::ByteString data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static EchoResponse ParseFrom(pb::ByteString data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static EchoResponse ParseFrom(byte[] data) {
      return CreateBuilder().MergeFrom(data).BuildParsed();
    }
    public static EchoResponse ParseFrom(byte[] data, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(data, extensionRegistry).BuildParsed();
    }
    public static EchoResponse ParseFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static EchoResponse ParseFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    public static EchoResponse ParseDelimitedFrom(global::System.IO.Stream input) {
      return CreateBuilder().MergeDelimitedFrom(input).BuildParsed();
    }
    public static EchoResponse ParseDelimitedFrom(global::System.IO.Stream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeDelimitedFrom(input, extensionRegistry).BuildParsed();
    }
    public static EchoResponse ParseFrom(pb::ICodedInputStream input) {
      return CreateBuilder().MergeFrom(input).BuildParsed();
    }
    public static EchoResponse ParseFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
      return CreateBuilder().MergeFrom(input, extensionRegistry).BuildParsed();
    }
    /// <summary>
    /// Nothing needs freezing here; read-only state lives in the Builder's resultIsReadOnly flag.
    /// </summary>
    private EchoResponse MakeReadOnly() {
      return this;
    }
    
    public static Builder CreateBuilder() { return new Builder(); }
    public override Builder ToBuilder() { return CreateBuilder(this); }
    public override Builder CreateBuilderForType() { return new Builder(); }
    public static Builder CreateBuilder(EchoResponse prototype) {
      return new Builder(prototype);
    }
    
    
    /// <summary>
    /// Reading CallRecord.Descriptor makes CallRecord's static initialization run before this type
    /// is used; the comparison result is discarded.
    /// </summary>
    static EchoResponse() {
      object.ReferenceEquals(global::Soltenor.Com.Shmeme.CallRecord.Descriptor, null);
    }
    
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public sealed class Builder : pb::GeneratedBuilderLite<EchoResponse, Builder> {
      private bool resultIsReadOnly;
      private EchoResponse result;
      
      
      protected override Builder ThisBuilder {
        get { return this; }
      }
      
      /// <summary>
      /// Pointing at the shared default instance avoids any allocation until a setter or merge
      /// runs.
      /// </summary>
      public Builder() {
        result = DefaultInstance;
        resultIsReadOnly = true;
      }
      
      internal Builder(EchoResponse cloneFrom) {
        result = cloneFrom;
        resultIsReadOnly = true;
      }

      /// <summary>
      /// When the current result is shared, a new message is allocated and the old values are
      /// merged into it. The nested MergeFrom calls PrepareBuilder again, but the flag is already
      /// false, so nothing recurses. A DefaultInstance original returns from MergeFrom at once.
      /// </summary>
      private EchoResponse PrepareBuilder() {
        if (resultIsReadOnly) {
          EchoResponse original = result;
          result = new EchoResponse();
          resultIsReadOnly = false;
          MergeFrom(original);
        }
        return result;
      }
      
      public override bool IsInitialized {
        get { return result.IsInitialized; }
      }
      
      protected override EchoResponse MessageBeingBuilt {
        get { return PrepareBuilder(); }
      }
      
      /// <summary>
      /// Resetting to the shared default frees the builder from its private copy without
      /// allocating.
      /// </summary>
      public override Builder Clear() {
        result = DefaultInstance;
        resultIsReadOnly = true;
        return this;
      }
      
      /// <summary>
      /// A shared result can be shared again. A private one is copied, so the two builders never
      /// change the same message.
      /// </summary>
      public override Builder Clone() {
        if (resultIsReadOnly) {
          return new Builder(result);
        } else {
          return new Builder().MergeFrom(result);
        }
      }
      
      public override EchoResponse DefaultInstanceForType {
        get { return global::Soltenor.Com.Shmeme.EchoResponse.DefaultInstance; }
      }
      
      /// <summary>
      /// Marking the result read-only means any later setter call copies first, so the returned
      /// message does not change afterwards.
      /// </summary>
      public override EchoResponse BuildPartial() {
        if (resultIsReadOnly) {
          return result;
        }
        resultIsReadOnly = true;
        return result.MakeReadOnly();
      }
      
      public override Builder MergeFrom(pb::IMessageLite other) {
        if (other is EchoResponse) {
          return MergeFrom((EchoResponse) other);
        } else {
          base.MergeFrom(other);
          return this;
        }
      }
      
      public override Builder MergeFrom(EchoResponse other) {
        // Reference comparison: merging the default instance changes nothing and skips the copy.
        if (other == global::Soltenor.Com.Shmeme.EchoResponse.DefaultInstance) return this;
        PrepareBuilder();
        // Only fields present in other overwrite this builder; an absent echo leaves the current
        // value in place.
        if (other.HasEcho) {
          Echo = other.Echo;
        }
        return this;
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input) {
        return MergeFrom(input, pb::ExtensionRegistry.Empty);
      }
      
      public override Builder MergeFrom(pb::ICodedInputStream input, pb::ExtensionRegistry extensionRegistry) {
        // The copy is made before parsing because ReadString below writes straight into result's
        // fields.
        PrepareBuilder();
        uint tag;
        string field_name;
        while (input.ReadTag(out tag, out field_name)) {
          // Readers that report a field by name give tag 0 plus the name. The name is turned into
          // its numeric tag, so "echo" becomes 10. Unknown names are skipped.
          if(tag == 0 && field_name != null) {
            int field_ordinal = global::System.Array.BinarySearch(_echoResponseFieldNames, field_name, global::System.StringComparer.Ordinal);
            if(field_ordinal >= 0)
              tag = _echoResponseFieldTags[field_ordinal];
            else {
              ParseUnknownField(input, extensionRegistry, tag, field_name);
              continue;
            }
          }
          // A zero tag that was not resolved by name is invalid input. An end-group tag ends this
          // message when it is nested as a group, and other tags go to ParseUnknownField.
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
            case 10: {
              // ReadString's return value becomes the presence flag, so hasEcho is set only when a
              // string was read.
              result.hasEcho = input.ReadString(ref result.echo_);
              break;
            }
          }
        }
        
        return this;
      }
      
      
      public bool HasEcho {
        get { return result.hasEcho; }
      }
      public string Echo {
        get { return result.Echo; }
        set { SetEcho(value); }
      }
      public Builder SetEcho(string value) {
        // Null is rejected; ClearEcho is how the field is unset, returning it to "" and absent.
        pb::ThrowHelper.ThrowIfNull(value, "value");
        PrepareBuilder();
        result.hasEcho = true;
        result.echo_ = value;
        return this;
      }
      public Builder ClearEcho() {
        PrepareBuilder();
        result.hasEcho = false;
        result.echo_ = "";
        return this;
      }
    }
  }
  
  [global::System.CLSCompliant(false)]
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  public class TestService : ITestService, pb::IRpcDispatch, global::System.IDisposable {
    private readonly bool dispose;
    private readonly pb::IRpcDispatch dispatch;
    
    /// <summary>
    /// This constructor takes ownership, so disposing the proxy disposes the dispatcher if it is
    /// disposable.
    /// </summary>
    public TestService(pb::IRpcDispatch dispatch) : this(dispatch, true) {}
    public TestService(pb::IRpcDispatch dispatch, bool dispose) {
      pb::ThrowHelper.ThrowIfNull(dispatch, "dispatch");
      this.dispatch = dispatch;
      // The flag is true only when disposal was requested and the dispatcher implements
      // IDisposable, so the cast in Dispose cannot fail.
      this.dispose = dispose && (dispatch is global::System.IDisposable);
    }
    public void Dispose() {
      if (dispose) {
        ((global::System.IDisposable) dispatch).Dispose();
      }
    }
    
    TMessage pb::IRpcDispatch.CallMethod<TMessage, TBuilder>(string method, pb::IMessageLite request, pb::IBuilderLite<TMessage, TBuilder> response) {
      return dispatch.CallMethod(method, request, response);
    }
    
    
    
    public EchoResponse Echo(global::Soltenor.Com.Shmeme.EchoRequest echoRequest) {
      return dispatch.CallMethod("Echo", echoRequest, global::Soltenor.Com.Shmeme.EchoResponse.CreateBuilder());
    }
    public EchoResponse Exception(global::Soltenor.Com.Shmeme.EchoRequest echoRequest) {
      return dispatch.CallMethod("Exception", echoRequest, global::Soltenor.Com.Shmeme.EchoResponse.CreateBuilder());
    }

    [global::System.CLSCompliant(false)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Dispatch : pb::IRpcDispatch, global::System.IDisposable {
      private readonly bool dispose;
      private readonly ITestService implementation;
      
      public Dispatch(ITestService implementation) : this(implementation, true) {}
      public Dispatch(ITestService implementation, bool dispose) {
        pb::ThrowHelper.ThrowIfNull(implementation, "implementation");
        this.implementation = implementation;
        this.dispose = dispose && (implementation is global::System.IDisposable);
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      public TMessage CallMethod<TMessage, TBuilder>(string methodName, pb::IMessageLite request, pb::IBuilderLite<TMessage, TBuilder> response) where TMessage : pb::IMessageLite<TMessage, TBuilder> where TBuilder : pb::IBuilderLite<TMessage, TBuilder> {
        switch (methodName) {
          // The implementation's result is merged into the caller's builder, which then builds the
          // returned message.
          case "Echo": return response.MergeFrom(implementation.Echo((global::Soltenor.Com.Shmeme.EchoRequest) request)).Build();
          case "Exception": return response.MergeFrom(implementation.Exception((global::Soltenor.Com.Shmeme.EchoRequest) request)).Build();
          default: throw pb::ThrowHelper.CreateMissingMethod(typeof(ITestService), methodName);
        }
      }
    }

    [global::System.CLSCompliant(false)]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class ServerStub : pb::IRpcServerStub, global::System.IDisposable {
      private readonly bool dispose;
      private readonly pb::IRpcDispatch implementation;
      public ServerStub(ITestService implementation) : this(implementation, true) {}
      /// <summary>
      /// The same dispose flag goes to both the Dispatch wrapper and this stub, so disposing the
      /// stub reaches the ITestService through Dispatch.
      /// </summary>
      public ServerStub(ITestService implementation, bool dispose) : this(new Dispatch(implementation, dispose), dispose) {}
      public ServerStub(pb::IRpcDispatch implementation) : this(implementation, true) {}
      public ServerStub(pb::IRpcDispatch implementation, bool dispose) {
        pb::ThrowHelper.ThrowIfNull(implementation, "implementation");
        this.implementation = implementation;
        this.dispose = dispose && (implementation is global::System.IDisposable);
      }
      public void Dispose() {
        if (dispose) {
          ((global::System.IDisposable) implementation).Dispose();
        }
      }
      /// <summary>
      /// The names here must match those in Dispatch. An unknown name throws before any input is
      /// read.
      /// </summary>
      public pb::IMessageLite CallMethod(string methodName, pb::ICodedInputStream input, pb::ExtensionRegistry registry) {
        switch (methodName) {
          case "Echo": return implementation.CallMethod(methodName, global::Soltenor.Com.Shmeme.EchoRequest.ParseFrom(input, registry), global::Soltenor.Com.Shmeme.EchoResponse.CreateBuilder());
          case "Exception": return implementation.CallMethod(methodName, global::Soltenor.Com.Shmeme.EchoRequest.ParseFrom(input, registry), global::Soltenor.Com.Shmeme.EchoResponse.CreateBuilder());
          default: throw pb::ThrowHelper.CreateMissingMethod(typeof(ITestService), methodName);
        }
      }
    }
  }
}
