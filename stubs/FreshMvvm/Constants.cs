// Stand-in for the FreshMvvm package (not served here): the name navigation services register under.
namespace FreshMvvm
{
    public static class Constants
    {
        public const string DefaultNavigationServiceName = "DefaultNavigationServiceName";
    }
}
