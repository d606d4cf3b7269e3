// Namespaces that the module imports but whose types it does not use here: each holds one placeholder so that its using directive binds.
namespace DevExpress.XtraGrid.Views.Base { internal static class NamespacePlaceholder { } }
namespace BriviVik.Modules.Smart { internal static class NamespacePlaceholder { } }
namespace BriviVik.Modules.Entities.Option { internal static class NamespacePlaceholder { } }
namespace BriviVik.Base.SearchNamePatterns { internal static class NamespacePlaceholder { } }
namespace BriviVik.Modules.Interfaces { internal static class NamespacePlaceholder { } }
namespace TBPlus.Services.Tactic { internal static class NamespacePlaceholder { } }
namespace TBControls.Native.Library.FileDefine { internal static class NamespacePlaceholder { } }
namespace BriviVik.Services { internal static class NamespacePlaceholder { } }
namespace BriviVik.Collections { internal static class NamespacePlaceholder { } }
