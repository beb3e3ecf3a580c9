// Stands in for namespaces that a few game files name in a `using` but take no type from: RENVEVIK.Protocol.ProjectX (ArenaScript), UIExtensions (KResCheckManager, KShareSDKManager, KSimpleCharInfoPane), XS (LevelUpFrameScript), socks_protocol_2 (SNetLoader_MainScene2Stage, StageInput).
namespace RENVEVIK.Protocol.ProjectX
{
    internal static class NamespacePresence { }
}

namespace UIExtensions
{
    internal static class NamespacePresence { }
}

namespace XS
{
    internal static class NamespacePresence { }
}

namespace socks_protocol_2
{
    internal static class NamespacePresence { }
}
