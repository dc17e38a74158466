/*
 * Lets derived types announce property changes: a subclass passes a property name, which is
 * wrapped in event args and sent to any PropertyChanged subscribers with this object as sender.
 */
using System;
using System.ComponentModel;

namespace AzMan
{
    public abstract class NotifyPropertyChangedBase : INotifyPropertyChanged
    {
        protected NotifyPropertyChangedBase()
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChangedEvent(PropertyChangedEventArgs args)
        {
            if (args == null)
            {
                throw new ArgumentNullException("args");
            }
            // With no subscribers the event is null, so nothing is raised.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, args);
            }
        }

        protected void RaisePropertyChangedEvent(string propertyName)
        {
            RaisePropertyChangedEvent(new PropertyChangedEventArgs(propertyName));
        }
    }
}
