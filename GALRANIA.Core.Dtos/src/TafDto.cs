/*
 * Holds a TAF entry as a type string and a text string.
 */
namespace GALRANIA.Core.Dtos
{
    using GALRANIA.Core.Dtos.Base;

    public class TafDto : BaseDtoModel
    {
        public string Type { get; set; }

        public string Text { get; set; }
    }
}
