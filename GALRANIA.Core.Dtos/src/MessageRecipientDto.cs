/*
 * Pairs a recipient string with a recipient type string.
 */
namespace GALRANIA.Core.Dtos
{
    using GALRANIA.Core.Dtos.Base;

    public class MessageRecipientDto : BaseDtoModel
    {
        public string RecipientType { get; set; }

        public string Recipient { get; set; }
    }
}
