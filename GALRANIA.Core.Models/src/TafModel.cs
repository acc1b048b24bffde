/*
 * Plain holder for a forecast's type label and its text.
 */
using System;

namespace GALRANIA.Core.Models
{
    public class TAFModel
    {
        public string Type { get; set; }
        public string Text { get; set; }
    }
}
