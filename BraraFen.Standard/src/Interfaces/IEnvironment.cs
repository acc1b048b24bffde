/*
 * Reports the system theme as Light or Dark, either synchronously or as a task.
 */
using System.Threading.Tasks;

namespace BraraFen.Standard.Interfaces
{
    public interface IEnvironment
    {
        Theme GetOperatingSystemTheme();

        Task<Theme> GetOperatingSystemThemeAsync();
    }

    public enum Theme
    {
        Light,
        Dark
    }
}
