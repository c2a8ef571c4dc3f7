/*
 * Base for view models that raises PropertyChanged only for names that exist as properties, and
 * runs work on the dispatcher of the thread that built the object.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;

namespace PluginResources.helpers
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Taken from the constructing thread, so an instance built on a worker thread would
        /// dispatch to that thread instead.
        /// </summary>
        private Dispatcher dispatcher;

        internal ViewModelBase()
        {
            // dispatcher is used to fire events on the UI thread
            // when code runs in background threads
            dispatcher = Dispatcher.CurrentDispatcher;
        }

        public virtual void VerifyPropertyName(string propertyName)
        {
            // Throws for any name that TypeDescriptor does not list as a property of this
            // instance.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                throw new Exception("Invalid property name: " + propertyName);
            }
        }

        public virtual void RaisePropertyChanged(string propertyName)
        {
            VerifyPropertyName(propertyName);
            OnPropertyChanged(propertyName);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void BeginInvoke(Action action)
        {
            // Queues the action and returns at once.
            dispatcher.BeginInvoke(DispatcherPriority.Normal, action);
        }

        protected void InvokeBackground(Action action)
        {
            // Blocks the caller until the action has run at Background priority.
            dispatcher.Invoke(action, DispatcherPriority.Background);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            VerifyPropertyName(propertyName);
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                var e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }
    }
}
