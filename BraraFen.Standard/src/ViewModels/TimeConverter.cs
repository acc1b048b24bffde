/*
 * Wraps an integer whose string form is zero-padded to at least two digits, so 5 prints as "05".
 */
namespace BraraFen.Standard.ViewModels
{
    public class TimeConverter
    {
        public int Value { get; set; }
        public TimeConverter(int value)
        {
            Value = value;
        }

        public override string ToString()
        {
            return Value.ToString("00");
        }
    }
}
