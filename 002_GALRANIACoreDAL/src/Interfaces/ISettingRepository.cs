namespace GALRANIA.Core.DAL.Interfaces
{
    public interface ISettingRepository
    {
    }
}
