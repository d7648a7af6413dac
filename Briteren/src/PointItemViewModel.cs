/*
 * Formats a RidePoint's time and distance as display strings.
 */
using System;
using Briteren.Protocol;

namespace Briteren
{
    public class PointItemViewModel
    {
        readonly RidePoint model;

        public PointItemViewModel(RidePoint model)
        {
            this.model = model;
        }

        /// <summary>
        /// Hours are truncated and minutes padded to two digits, so 26 h 5 min gives "26:05".
        /// </summary>
        public string Title => $"{(Int32)model.Time.TotalHours}:{model.Time.Minutes:D2}";

        public string Distance => $"{(Int32)model.Distance}m";
    }
}
