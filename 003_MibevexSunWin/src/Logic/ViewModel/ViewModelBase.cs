/*
 * Abstract base for view models, adding an overridable, empty Dispose to change notification.
 */
using Mibevex.Sun.Shared.Logic;
using System;

namespace Mibevex.SunWin.Logic.ViewModel
{
    public abstract class ViewModelBase : BaseNotifyPropertyChanged, IDisposable
    {
        public virtual void Dispose()
        {

        }
    }
}
