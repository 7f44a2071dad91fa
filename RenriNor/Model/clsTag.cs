/*
 * Defines tags. Here Table comes from System.ComponentModel.DataAnnotations.Schema, not from
 * Dapper.Contrib as in the other models.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace RenriNor.Model
{
    [Table("tag")]
    public class BaseTag : BaseDataModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Active is an int, not a bool.
        /// </summary>
        public int Active { get; set; }
    }

    public class clsTag: BaseTag
    {
        /// <summary>
        /// The derived class adds only a selection flag.
        /// </summary>
        public bool IsChecked { get; set; }
    }
}
