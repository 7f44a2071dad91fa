/*
 * Names three fields, ID, first name and last name, with fixed values 0 to 2.
 */
namespace RenriNor.Model
{
    public class Filters
    {
        public enum FilterAttendeesBy
        {
            ID = 0,
            FirstName = 1,
            LastName = 2,
        }
    } 
}
