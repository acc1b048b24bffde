/*
 * Contract for asking the platform whether reading phone state is permitted.
 */
namespace BraraFen.Standard.Interfaces
{
    public interface ICheckPermission
    {
        bool CheckPhoneStateReadPermission();
    }
}
