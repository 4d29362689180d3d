// Stand-in for the namespaces that src only imports and never uses a type of: a namespace exists
// in a referenced assembly only through a type, so each holds one empty internal type.
namespace UnityEngine.EventSystems { internal static class ImportedOnly { } }
namespace HighlightingSystem { internal static class ImportedOnly { } }
namespace InControl { internal static class ImportedOnly { } }
namespace TouchControlsKit { internal static class ImportedOnly { } }
