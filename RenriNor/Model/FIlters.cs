namespace RenriNor.Model
{
    public class FIlters
    {
        public enum FilterAttendeesBy
        {
            ID = 0,
            FirstName = 1,
            LastName = 2,
        }
    } 
}
