using System.Runtime.CompilerServices;

// The tests (tests/Tests.csproj) call the internal classes too
[assembly: InternalsVisibleTo("Tests")]

// Window1.cs imports LordaTra.Properties, the namespace of the project's settings
namespace LordaTra.Properties
{
    internal static class Settings
    {
    }
}
