/*
 * Requires implementing entities to expose a creation timestamp that can be both read and written.
 */
#region usings

using System;

#endregion

namespace GALRANIA.Core.Entities.Interfaces
{
    public interface IEntity
    {
        /// <summary>
        /// DateTimeOffset stores the moment together with its UTC offset.
        /// </summary>
        DateTimeOffset CreatedDate { get; set; }
    }
}
