namespace Base {
    public class PropertyChangedBase : System.ComponentModel.INotifyPropertyChanged {
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies subscribers of the property change.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        public void NotifyPropertyChanged(string propertyName) {
            // The handler is null when nothing is subscribed, so raising the event without this
            // check would throw.
            if ((PropertyChanged != null)) {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
