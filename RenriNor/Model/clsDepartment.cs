/*
 * Maps the department table; Id is the key by Dapper.Contrib's naming convention.
 */
using Dapper.Contrib.Extensions;

namespace RenriNor.Model
{
    [Table("department")]
    public class clsDepartment : BaseDataModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
