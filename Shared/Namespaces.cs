/// <summary>
/// Empty types that only make these class and namespace names exist, so code that imports or refers
/// to them compiles.
/// </summary>
public class TransctionDescription
{
}

namespace ASP
{
    public class global_asax : System.Web.HttpApplication
    {
    }
}

namespace BusinessLogicLayer { internal static class NamespaceMarker { } }
namespace DataAccessLayer { internal static class NamespaceMarker { } }
namespace EntityLayer.CommonELS { internal static class NamespaceMarker { } }
namespace DBOperations { internal static class NamespaceMarker { } }
