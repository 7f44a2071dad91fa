using System.ComponentModel;

namespace RenriNor.Model
{
    /// <summary>
    /// Base of every table model. It only raises property change notifications and declares no
    /// property of its own, so it adds no column.
    /// </summary>
    public class BaseDataModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
