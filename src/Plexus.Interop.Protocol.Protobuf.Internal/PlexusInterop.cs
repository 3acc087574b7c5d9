#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Plexus.Interop.Protocol.Protobuf.Internal {

  /// <summary>Holder for reflection information generated from plexus.interop.proto</summary>
  internal static class PlexusInteropReflection {

    #region Descriptor
    /// <summary>
    /// Assigned exactly once, by the static constructor. The runtime runs that constructor before
    /// any outside access to Descriptor, so callers going through the property never see this field
    /// unset.
    /// </summary>
    private static pbr::FileDescriptor descriptor;

    /// <summary>
    /// The single shared descriptor for every message and enum listed in the constructor.
    /// Reflection lookups, such as message descriptors, field accessors and enum names, for this
    /// protocol all go through this one object rather than through separate copies.
    /// </summary>
    public static pbr::FileDescriptor Descriptor {
      // Reads the field with no lock. The runtime runs a static constructor only once and makes
      // other threads wait until it finishes, so concurrent first reads all get the same fully
      // built descriptor.
      get { return descriptor; }
    }
    /// <summary>
    /// If descriptor construction throws here, for example because the Base64 text or the
    /// dependency fails to load, the runtime wraps the error in a TypeInitializationException.
    /// Every later access to this class then throws again for the rest of the process, so such a
    /// failure shows up the first time Descriptor is read.
    /// </summary>
    static PlexusInteropReflection() {
      // FromGeneratedCode matches the GeneratedClrTypeInfo entries by position to the messages and
      // enums in the decoded bytes, so the order of both lists must not change. The dependency
      // array reads PlexusReflection.Descriptor, which runs that class's own static constructor
      // first. Each entry gives a CLR type, its static Parser and its C# property names in field
      // order. Five entries also name a oneof: Payload (three times), Target and Mode. The six
      // entries with null property names are messages with no fields.
      descriptor = pbr::FileDescriptor.FromGeneratedCode(
          global::System.Convert.FromBase64String(
              "ChRwbGV4dXMuaW50ZXJvcC5wcm90bxIXcGxleHVzLmludGVyb3AucHJvdG9j" +
              "b2waDHBsZXh1cy5wcm90byJFChhDb25zdW1lZFNlcnZpY2VSZWZlcmVuY2US" +
              "EgoKc2VydmljZV9pZBgBIAEoCRIVCg1zZXJ2aWNlX2FsaWFzGAIgASgJInkK" +
              "F0NvbnN1bWVkTWV0aG9kUmVmZXJlbmNlEksKEGNvbnN1bWVkX3NlcnZpY2UY" +
              "ASABKAsyMS5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5Db25zdW1lZFNlcnZp" +
              "Y2VSZWZlcmVuY2USEQoJbWV0aG9kX2lkGAIgASgJIrkBChhQcm92aWRlZFNl" +
              "cnZpY2VSZWZlcmVuY2USEgoKc2VydmljZV9pZBgBIAEoCRIVCg1zZXJ2aWNl" +
              "X2FsaWFzGAIgASgJEhYKDmFwcGxpY2F0aW9uX2lkGAMgASgJEicKDWNvbm5l" +
              "Y3Rpb25faWQYBCABKAsyEC5wbGV4dXMuVW5pcXVlSWQSMQoXYXBwbGljYXRp" +
              "b25faW5zdGFuY2VfaWQYBSABKAsyEC5wbGV4dXMuVW5pcXVlSWQieQoXUHJv" +
              "dmlkZWRNZXRob2RSZWZlcmVuY2USSwoQcHJvdmlkZWRfc2VydmljZRgBIAEo" +
              "CzIxLnBsZXh1cy5pbnRlcm9wLnByb3RvY29sLlByb3ZpZGVkU2VydmljZVJl" +
              "ZmVyZW5jZRIRCgltZXRob2RfaWQYAiABKAkiWwoOQ29ubmVjdFJlcXVlc3QS" +
              "FgoOYXBwbGljYXRpb25faWQYASABKAkSMQoXYXBwbGljYXRpb25faW5zdGFu" +
              "Y2VfaWQYAiABKAsyEC5wbGV4dXMuVW5pcXVlSWQiOgoPQ29ubmVjdFJlc3Bv" +
              "bnNlEicKDWNvbm5lY3Rpb25faWQYASABKAsyEC5wbGV4dXMuVW5pcXVlSWQi" +
              "qwIKHUNsaWVudFRvQnJva2VyUmVxdWVzdEVudmVsb3BlElMKGGludm9jYXRp" +
              "b25fc3RhcnRfcmVxdWVzdBgBIAEoCzIvLnBsZXh1cy5pbnRlcm9wLnByb3Rv" +
              "Y29sLkludm9jYXRpb25TdGFydFJlcXVlc3RIABJVChlzZXJ2aWNlX2Rpc2Nv" +
              "dmVyeV9yZXF1ZXN0GAIgASgLMjAucGxleHVzLmludGVyb3AucHJvdG9jb2wu" +
              "U2VydmljZURpc2NvdmVyeVJlcXVlc3RIABJTChhtZXRob2RfZGlzY292ZXJ5" +
              "X3JlcXVlc3QYAyABKAsyLy5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5NZXRo" +
              "b2REaXNjb3ZlcnlSZXF1ZXN0SABCCQoHcGF5bG9hZCKDAQodQnJva2VyVG9D" +
              "bGllbnRSZXF1ZXN0RW52ZWxvcGUSVwoaaW52b2NhdGlvbl9zdGFydF9yZXF1" +
              "ZXN0ZWQYASABKAsyMS5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5JbnZvY2F0" +
              "aW9uU3RhcnRSZXF1ZXN0ZWRIAEIJCgdwYXlsb2FkIo0CChZJbnZvY2F0aW9u" +
              "U3RhcnRSZXF1ZXN0EksKD2NvbnN1bWVkX21ldGhvZBgBIAEoCzIwLnBsZXh1" +
              "cy5pbnRlcm9wLnByb3RvY29sLkNvbnN1bWVkTWV0aG9kUmVmZXJlbmNlSAAS" +
              "SwoPcHJvdmlkZWRfbWV0aG9kGAIgASgLMjAucGxleHVzLmludGVyb3AucHJv" +
              "dG9jb2wuUHJvdmlkZWRNZXRob2RSZWZlcmVuY2VIABJPChdjb250ZXh0X2xp" +
              "bmthZ2Vfb3B0aW9ucxgDIAEoCzIuLnBsZXh1cy5pbnRlcm9wLnByb3RvY29s" +
              "LkNvbnRleHRMaW5rYWdlT3B0aW9uc0IICgZ0YXJnZXQiFAoSSW52b2NhdGlv" +
              "blN0YXJ0aW5nIucBChhJbnZvY2F0aW9uU3RhcnRSZXF1ZXN0ZWQSEgoKc2Vy" +
              "dmljZV9pZBgBIAEoCRIVCg1zZXJ2aWNlX2FsaWFzGAIgASgJEhEKCW1ldGhv" +
              "ZF9pZBgDIAEoCRIfChdjb25zdW1lcl9hcHBsaWNhdGlvbl9pZBgEIAEoCRIw" +
              "ChZjb25zdW1lcl9jb25uZWN0aW9uX2lkGAUgASgLMhAucGxleHVzLlVuaXF1" +
              "ZUlkEjoKIGNvbnN1bWVyX2FwcGxpY2F0aW9uX2luc3RhbmNlX2lkGAYgASgL" +
              "MhAucGxleHVzLlVuaXF1ZUlkIhMKEUludm9jYXRpb25TdGFydGVkIhkKF0lu" +
              "dm9jYXRpb25NZXNzYWdlSGVhZGVyIhsKGUludm9jYXRpb25NZXNzYWdlUmVj" +
              "ZWl2ZWQiGgoYSW52b2NhdGlvblNlbmRDb21wbGV0aW9uIoUCChlJbnZvY2F0" +
              "aW9uTWVzc2FnZUVudmVsb3BlEkMKB21lc3NhZ2UYASABKAsyMC5wbGV4dXMu" +
              "aW50ZXJvcC5wcm90b2NvbC5JbnZvY2F0aW9uTWVzc2FnZUhlYWRlckgAEkoK" +
              "DGNvbmZpcm1hdGlvbhgCIAEoCzIyLnBsZXh1cy5pbnRlcm9wLnByb3RvY29s" +
              "Lkludm9jYXRpb25NZXNzYWdlUmVjZWl2ZWRIABJMCg9zZW5kX2NvbXBsZXRp" +
              "b24YAyABKAsyMS5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5JbnZvY2F0aW9u" +
              "U2VuZENvbXBsZXRpb25IAEIJCgdwYXlsb2FkInkKFUNvbnRleHRMaW5rYWdl" +
              "T3B0aW9ucxIdChNzcGVjaWZpY19jb250ZXh0X2lkGAEgASgJSAASOQoPY3Vy" +
              "cmVudF9jb250ZXh0GAIgASgLMh4ucGxleHVzLmludGVyb3AucHJvdG9jb2wu" +
              "RW1wdHlIAEIGCgRtb2RlIgcKBUVtcHR5IvcBChdTZXJ2aWNlRGlzY292ZXJ5" +
              "UmVxdWVzdBJLChBjb25zdW1lZF9zZXJ2aWNlGAEgASgLMjEucGxleHVzLmlu" +
              "dGVyb3AucHJvdG9jb2wuQ29uc3VtZWRTZXJ2aWNlUmVmZXJlbmNlEj4KDmRp" +
              "c2NvdmVyeV9tb2RlGAIgASgOMiYucGxleHVzLmludGVyb3AucHJvdG9jb2wu" +
              "RGlzY292ZXJ5TW9kZRJPChdjb250ZXh0X2xpbmthZ2Vfb3B0aW9ucxgDIAEo" +
              "CzIuLnBsZXh1cy5pbnRlcm9wLnByb3RvY29sLkNvbnRleHRMaW5rYWdlT3B0" +
              "aW9ucyJYChhTZXJ2aWNlRGlzY292ZXJ5UmVzcG9uc2USPAoIc2VydmljZXMY" +
              "ASADKAsyKi5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5EaXNjb3ZlcmVkU2Vy" +
              "dmljZSKHAgoRRGlzY292ZXJlZFNlcnZpY2USSwoQY29uc3VtZWRfc2Vydmlj" +
              "ZRgBIAEoCzIxLnBsZXh1cy5pbnRlcm9wLnByb3RvY29sLkNvbnN1bWVkU2Vy" +
              "dmljZVJlZmVyZW5jZRJLChBwcm92aWRlZF9zZXJ2aWNlGAIgASgLMjEucGxl" +
              "eHVzLmludGVyb3AucHJvdG9jb2wuUHJvdmlkZWRTZXJ2aWNlUmVmZXJlbmNl" +
              "EhUKDXNlcnZpY2VfdGl0bGUYAyABKAkSQQoHbWV0aG9kcxgEIAMoCzIwLnBs" +
              "ZXh1cy5pbnRlcm9wLnByb3RvY29sLkRpc2NvdmVyZWRTZXJ2aWNlTWV0aG9k" +
              "IuMBChdEaXNjb3ZlcmVkU2VydmljZU1ldGhvZBIRCgltZXRob2RfaWQYASAB" +
              "KAkSFAoMbWV0aG9kX3RpdGxlGAIgASgJEhgKEGlucHV0X21lc3NhZ2VfaWQY" +
              "AyABKAkSGQoRb3V0cHV0X21lc3NhZ2VfaWQYBCABKAkSOAoLbWV0aG9kX3R5" +
              "cGUYBSABKA4yIy5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5NZXRob2RUeXBl" +
              "EjAKB29wdGlvbnMYBiADKAsyHy5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5P" +
              "cHRpb24iqQIKFk1ldGhvZERpc2NvdmVyeVJlcXVlc3QSGAoQaW5wdXRfbWVz" +
              "c2FnZV9pZBgBIAEoCRIZChFvdXRwdXRfbWVzc2FnZV9pZBgCIAEoCRJJCg9j" +
              "b25zdW1lZF9tZXRob2QYAyABKAsyMC5wbGV4dXMuaW50ZXJvcC5wcm90b2Nv" +
              "bC5Db25zdW1lZE1ldGhvZFJlZmVyZW5jZRI+Cg5kaXNjb3ZlcnlfbW9kZRgE" +
              "IAEoDjImLnBsZXh1cy5pbnRlcm9wLnByb3RvY29sLkRpc2NvdmVyeU1vZGUS" +
              "TwoXY29udGV4dF9saW5rYWdlX29wdGlvbnMYBSABKAsyLi5wbGV4dXMuaW50" +
              "ZXJvcC5wcm90b2NvbC5Db250ZXh0TGlua2FnZU9wdGlvbnMiVQoXTWV0aG9k" +
              "RGlzY292ZXJ5UmVzcG9uc2USOgoHbWV0aG9kcxgBIAMoCzIpLnBsZXh1cy5p" +
              "bnRlcm9wLnByb3RvY29sLkRpc2NvdmVyZWRNZXRob2QilAIKEERpc2NvdmVy" +
              "ZWRNZXRob2QSSQoPcHJvdmlkZWRfbWV0aG9kGAEgASgLMjAucGxleHVzLmlu" +
              "dGVyb3AucHJvdG9jb2wuUHJvdmlkZWRNZXRob2RSZWZlcmVuY2USFAoMbWV0" +
              "aG9kX3RpdGxlGAIgASgJEhgKEGlucHV0X21lc3NhZ2VfaWQYAyABKAkSGQoR" +
              "b3V0cHV0X21lc3NhZ2VfaWQYBCABKAkSOAoLbWV0aG9kX3R5cGUYBSABKA4y" +
              "Iy5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5NZXRob2RUeXBlEjAKB29wdGlv" +
              "bnMYBiADKAsyHy5wbGV4dXMuaW50ZXJvcC5wcm90b2NvbC5PcHRpb24iIwoG" +
              "T3B0aW9uEgoKAmlkGAEgASgJEg0KBXZhbHVlGAIgASgJKigKDURpc2NvdmVy" +
              "eU1vZGUSCwoHT2ZmbGluZRAAEgoKBk9ubGluZRABKlYKCk1ldGhvZFR5cGUS" +
              "CQoFVW5hcnkQABITCg9TZXJ2ZXJTdHJlYW1pbmcQARITCg9DbGllbnRTdHJl" +
              "YW1pbmcQAhITCg9EdXBsZXhTdHJlYW1pbmcQA0IsqgIpUGxleHVzLkludGVy" +
              "b3AuUHJvdG9jb2wuUHJvdG9idWYuSW50ZXJuYWxiBnByb3RvMw=="),
          new pbr::FileDescriptor[] { global::Plexus.Interop.Protobuf.PlexusReflection.Descriptor, },
          new pbr::GeneratedClrTypeInfo(new[] {typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveryMode), typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.MethodType), }, null, new pbr::GeneratedClrTypeInfo[] {
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ConsumedServiceReference), global::Plexus.Interop.Protocol.Protobuf.Internal.ConsumedServiceReference.Parser, new[]{ "ServiceId", "ServiceAlias" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ConsumedMethodReference), global::Plexus.Interop.Protocol.Protobuf.Internal.ConsumedMethodReference.Parser, new[]{ "ConsumedService", "MethodId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ProvidedServiceReference), global::Plexus.Interop.Protocol.Protobuf.Internal.ProvidedServiceReference.Parser, new[]{ "ServiceId", "ServiceAlias", "ApplicationId", "ConnectionId", "ApplicationInstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ProvidedMethodReference), global::Plexus.Interop.Protocol.Protobuf.Internal.ProvidedMethodReference.Parser, new[]{ "ProvidedService", "MethodId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ConnectRequest), global::Plexus.Interop.Protocol.Protobuf.Internal.ConnectRequest.Parser, new[]{ "ApplicationId", "ApplicationInstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ConnectResponse), global::Plexus.Interop.Protocol.Protobuf.Internal.ConnectResponse.Parser, new[]{ "ConnectionId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ClientToBrokerRequestEnvelope), global::Plexus.Interop.Protocol.Protobuf.Internal.ClientToBrokerRequestEnvelope.Parser, new[]{ "InvocationStartRequest", "ServiceDiscoveryRequest", "MethodDiscoveryRequest" }, new[]{ "Payload" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.BrokerToClientRequestEnvelope), global::Plexus.Interop.Protocol.Protobuf.Internal.BrokerToClientRequestEnvelope.Parser, new[]{ "InvocationStartRequested" }, new[]{ "Payload" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStartRequest), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStartRequest.Parser, new[]{ "ConsumedMethod", "ProvidedMethod", "ContextLinkageOptions" }, new[]{ "Target" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStarting), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStarting.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStartRequested), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStartRequested.Parser, new[]{ "ServiceId", "ServiceAlias", "MethodId", "ConsumerApplicationId", "ConsumerConnectionId", "ConsumerApplicationInstanceId" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStarted), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationStarted.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageHeader), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageHeader.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageReceived), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageReceived.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationSendCompletion), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationSendCompletion.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageEnvelope), global::Plexus.Interop.Protocol.Protobuf.Internal.InvocationMessageEnvelope.Parser, new[]{ "Message", "Confirmation", "SendCompletion" }, new[]{ "Payload" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ContextLinkageOptions), global::Plexus.Interop.Protocol.Protobuf.Internal.ContextLinkageOptions.Parser, new[]{ "SpecificContextId", "CurrentContext" }, new[]{ "Mode" }, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.Empty), global::Plexus.Interop.Protocol.Protobuf.Internal.Empty.Parser, null, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ServiceDiscoveryRequest), global::Plexus.Interop.Protocol.Protobuf.Internal.ServiceDiscoveryRequest.Parser, new[]{ "ConsumedService", "DiscoveryMode", "ContextLinkageOptions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.ServiceDiscoveryResponse), global::Plexus.Interop.Protocol.Protobuf.Internal.ServiceDiscoveryResponse.Parser, new[]{ "Services" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredService), global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredService.Parser, new[]{ "ConsumedService", "ProvidedService", "ServiceTitle", "Methods" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredServiceMethod), global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredServiceMethod.Parser, new[]{ "MethodId", "MethodTitle", "InputMessageId", "OutputMessageId", "MethodType", "Options" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.MethodDiscoveryRequest), global::Plexus.Interop.Protocol.Protobuf.Internal.MethodDiscoveryRequest.Parser, new[]{ "InputMessageId", "OutputMessageId", "ConsumedMethod", "DiscoveryMode", "ContextLinkageOptions" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.MethodDiscoveryResponse), global::Plexus.Interop.Protocol.Protobuf.Internal.MethodDiscoveryResponse.Parser, new[]{ "Methods" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredMethod), global::Plexus.Interop.Protocol.Protobuf.Internal.DiscoveredMethod.Parser, new[]{ "ProvidedMethod", "MethodTitle", "InputMessageId", "OutputMessageId", "MethodType", "Options" }, null, null, null, null),
            new pbr::GeneratedClrTypeInfo(typeof(global::Plexus.Interop.Protocol.Protobuf.Internal.Option), global::Plexus.Interop.Protocol.Protobuf.Internal.Option.Parser, new[]{ "Id", "Value" }, null, null, null, null)
          }));
    }
    #endregion

  }
  #region Enums
  /// <summary>
  /// Discovery mode
  /// </summary>
  internal enum DiscoveryMode {
    /// <summary>
    /// Zero is default(DiscoveryMode), so an enum field of this type reads as Offline when the wire
    /// carries no value for it. The OriginalName attribute records the name the protobuf runtime
    /// uses, for example in JSON, and is kept separate from the C# member name.
    /// </summary>
    [pbr::OriginalName("Offline")] Offline = 0,
    /// <summary>
    /// The number 1 is what travels on the wire for this member. Changing it would make this side
    /// disagree with any peer that still uses 1 for Online, even though the C# code would still
    /// compile.
    /// </summary>
    [pbr::OriginalName("Online")] Online = 1,
  }

  /// <summary>
  /// The numbers 0 to 3 are the wire values, listed in the same order the constructor registers
  /// them with typeof(MethodType). A C# enum variable can hold integers not declared here, for
  /// instance a value read from a newer peer, so code that switches over MethodType needs a branch
  /// for other values.
  /// </summary>
  internal enum MethodType {
    /// <summary>
    /// Zero makes Unary the value an unset MethodType field reads as. A discovered method whose
    /// type was never filled in therefore looks like Unary rather than being told apart as missing.
    /// </summary>
    [pbr::OriginalName("Unary")] Unary = 0,
    /// <summary>
    /// Wire value 1. As with the other members, the OriginalName string is what the protobuf
    /// runtime shows and parses by name, so renaming only the C# member does not change the JSON
    /// form.
    /// </summary>
    [pbr::OriginalName("ServerStreaming")] ServerStreaming = 1,
    /// <summary>
    /// Wire value 2. It sits between ServerStreaming and DuplexStreaming, and the three values
    /// after zero must keep these numbers for peers to agree on the method shape.
    /// </summary>
    [pbr::OriginalName("ClientStreaming")] ClientStreaming = 2,
    /// <summary>
    /// Wire value 3, the highest number declared. A received integer above 3 still fits in the enum
    /// variable but matches no member here.
    /// </summary>
    [pbr::OriginalName("DuplexStreaming")] DuplexStreaming = 3,
  }

  #endregion

}

#endregion Designer generated code
