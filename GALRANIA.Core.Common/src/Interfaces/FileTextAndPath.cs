namespace GALRANIA.Core.Common.Interfaces
{
    /// <summary>
    /// A text file's content and where it was read from.
    /// </summary>
    public class FileTextAndPath
    {
        public string Text { get; set; }
        public string Path { get; set; }
    }
}
