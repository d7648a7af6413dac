/*
 * Exposes the stored user's weight and height as strings. Each property runs its own QueryUserInfo
 * call, and the newest instance is kept in Instacne.
 */
using Mvvmicro;

namespace Briteren
{
    public class SetUserInfoViewModel : ViewModelBase
    {
        public static SetUserInfoViewModel Instacne;
        public SetUserInfoViewModel()
        {
            Instacne = this;
        }

        public string Weight
        {
            get {
                return SqliteUtil.Current.QueryUserInfo().Weight.ToString();
            }
        }

        public string Height
        {
            get
            {
                return SqliteUtil.Current.QueryUserInfo().Height.ToString();
            }
        }
    }
}
