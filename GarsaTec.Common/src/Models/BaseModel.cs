using System.ComponentModel;

namespace GarsaTec.Common.Models
{
    /// <summary>
    /// Change notification for the models that pages bind. Setters do not raise anything; the
    /// code that changes a model calls RaisePropertyChange or RaiseObjChange afterwards.
    /// </summary>
    public class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChange(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// An empty property name tells bindings that every property of the object changed.
        /// </summary>
        public void RaiseObjChange()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }
}
