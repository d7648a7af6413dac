/*
 * View model exposing btName, which is copied from JHProtocol.Current() at construction. Its
 * setter raises a btName change notice through ViewModelBase.
 */
using Briteren.Protocol;
using Briteren.Resources;
using Microcharts;
using Mvvmicro;
using SkiaSharp;

namespace Briteren
{
    public class HealthViewModel : ViewModelBase
    {
        static public HealthViewModel Instance = null;
        string _btName;
        
        /// <summary>
        /// The newest instance replaces any earlier one in the static Instance.
        /// </summary>
        public HealthViewModel()
        {
            Instance = this;
            Instance.btName = JHProtocol.Current().btName;
        }

        public string btName
        {
            get
            {
                return _btName;
            }
            set
            {
                _btName = value;
                RaiseProperty("btName");
            }
        }
    }
}
