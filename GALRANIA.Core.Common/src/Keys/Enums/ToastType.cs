namespace GALRANIA.Core.Common.Keys.Enums
{
    /// <summary>
    /// Kind of a toast message. Info and Informative are one kind under two names.
    /// </summary>
    public enum ToastType
    {
        Normal,
        Info,
        Informative = Info,
        Confirmation,
        Warning,
        Error
    }
}
