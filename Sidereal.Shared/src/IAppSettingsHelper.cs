/*
 * Contract with one member, OpenAppSettings, for platform code to implement.
 */
namespace Sidereal.Shared
{
    public interface IAppSettingsHelper
    {
        void OpenAppSettings();
    }
}
