/*
 * Wraps a stored NotifyApp record for binding. It passes the icon, package name and name through
 * unchanged and exposes the stored off flag inverted as on.
 */
using Briteren.Protocol;

namespace Briteren
{
    public class NotifyAppItemModel
    {
        NotifyApp model;

        public NotifyAppItemModel(NotifyApp model)
        {
            this.model = model;
        }

        public string icon
        {
            get
            {
                return model.icon;
            }
        }

        public string packname
        {
            get
            {
                return model.packname;
            }
        }

        public string name
        {
            get
            {
                return model.name;
            }
        }

        public bool on
        {
            get
            {
                return !model.off;
            }
        }
    }
}
