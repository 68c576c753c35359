// Placeholders for outside namespaces the project's code names only in using lines (DG.Tweening: the tween
// library; MiniJSON: a JSON helper); no member of them is called.
namespace DG.Tweening { internal static class NamespacePlaceholder { } }
namespace MiniJSON { internal static class NamespacePlaceholder { } }
