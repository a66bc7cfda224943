/*
 * Contract with one member, exitApp, for platform code to implement.
 */
namespace Sidereal.Shared
{
    public interface IExitAppHelper
    {
        void exitApp();
    }
}
