/*
 * Key-value settings store contract: typed read with default, add or update, remove, clear and
 * contains.
 */
namespace GALRANIA.Core.Common.Setting
{
    public interface IAppSetting
    {
        T GetValueOrDefault<T>(string key, T defaultValue);
        bool AddOrUpdateValue<T>(string key, T value);
        bool Remove(string key);
        void Clear();
        bool Contains(string key);
    }
}
