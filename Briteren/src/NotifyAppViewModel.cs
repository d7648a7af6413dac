/*
 * Lists the stored notification apps as NotifyAppItemModel items, querying SqliteUtil on each read
 * of apps. The newest instance is kept in the static Instance.
 */
using System.Collections.Generic;
using System.Linq;
using Mvvmicro;
using Robotics.Mobile.Core.Bluetooth.LE;
using Xamarin.Forms;
using System.Runtime.CompilerServices;
using Briteren.Protocol;

namespace Briteren
{
    public class NotifyAppViewModel : ViewModelBase
    {
        public static NotifyAppViewModel Instance;
        public IEnumerable<NotifyAppItemModel> apps
        {
            get
            {
                // Select is lazy, so the items are built when the list enumerates them.
                return SqliteUtil.Current.QueryNotifyApp().Select(x=>new NotifyAppItemModel(x));
            }
        }
        public NotifyAppViewModel()
        {
            Instance = this;
        }
    }
}
