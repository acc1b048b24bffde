/*
 * Carries a string Value with its PrimKey, UserName, integer Id and creation time.
 */
namespace GALRANIA.Core.Dtos
{
    using System;

    public class FilterDbSettingDto
    {
        public int Id { get; set; }

        public string PrimKey { get; set; }

        public string UserName { get; set; }

        public string Value { get; set; }

        public DateTimeOffset CreatedDate { get; set; }
    }
}
