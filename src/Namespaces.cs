// Namespaces that files name in using lines only.
namespace AssemblyCSharp { internal static class Namespace { } }
namespace Multiplayer { internal static class Namespace { } }
namespace MUILib { internal static class Namespace { } }
