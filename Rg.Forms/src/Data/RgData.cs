/*
 * Raises PropertyChanged for derived data objects, with OnPropertyChanged filling in the calling
 * member's name when no name is passed, so a property setter can call it without arguments.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Rg.Forms.Data
{
    public class RgData : INotifyPropertyChanged
    {
        #region public

        #endregion

        #region private

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
