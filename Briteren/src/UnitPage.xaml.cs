/*
 * Shows three pairs of unit choices: distance, weight and time format. Within each pair, exactly
 * one cell is on at a time. The constructor loads the stored unit record and switches on one cell
 * per pair. Each change handler turns the partner cell to the opposite state, writes 0 or 1 into
 * the record, and saves the whole record. Tap handlers only flip their own cell.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Briteren
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UnitPage : ContentPage
    {
        /// <summary>
        /// Set by every constructor call, so it refers to the most recently created page.
        /// </summary>
        public static UnitPage Instance;

        public System.Collections.ObjectModel.ObservableCollection<string> Items { get; set; }

        /// <summary>
        /// True only between OnAppearing and OnDisappearing.
        /// </summary>
        public bool isAppear = false;

        /// <summary>
        /// Loaded once in the constructor and saved as a whole after every change; 0 selects KM, KG
        /// or H24, and 1 selects the partner cell.
        /// </summary>
        public Protocol.C01K04Unit unit = null;

        public UnitPage()
        {
            InitializeComponent();
            Instance = this;

            // Only zero picks the first cell of a pair; any other stored value, for example Weight
            // 2, falls to the else branch and selects LB.
            unit = SqliteUtil.Current.QueryC01K04Unit();
            if (unit.Distance == 0)
                KMCell.On = true;
            else
                MileCell.On = true;
            if (unit.Weight == 0)
                KGCell.On = true;
            else
                LBCell.On = true;
            if (unit.TimeForat == 0)
                H24Cell.On = true;
            else
                H12Cell.On = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            isAppear = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            isAppear = false;
        }

        void OnKMCellChanged(object sender, EventArgs e)
        {
            // Both handlers of a pair store the same value for the same choice: KM on and Mile off
            // both give Distance 0. So when one handler flips the partner, the partner's handler
            // cannot undo it.
            if (KMCell.On)
            {
                MileCell.On = false;
                unit.Distance = 0;
            }
            else
            {
                MileCell.On = true;
                unit.Distance = 1;
            }

            // Saves all three fields, not only Distance.
            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnKMCellTapped(object sender, EventArgs e)
        {
            // Only flips the switch; storing the value is left to the change handler.
            KMCell.On = !KMCell.On;
        }

        void OnMileCellChanged(object sender, EventArgs e)
        {
            if (MileCell.On)
            {
                KMCell.On = false;
                unit.Distance = 1;
            }
            else
            {
                KMCell.On = true;
                unit.Distance = 0;
            }

            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnMileCellTapped(object sender, EventArgs e)
        {
            MileCell.On = !MileCell.On;
        }

        /// <summary>
        /// Same pattern as distance: KG on or LB off stores Weight 0.
        /// </summary>
        void OnKGCellChanged(object sender, EventArgs e)
        {
            if (KGCell.On)
            {
                LBCell.On = false;
                unit.Weight = 0;

            }
            else
            {
                LBCell.On = true;
                unit.Weight = 1;
            }

            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnKGCellTapped(object sender, EventArgs e)
        {
            KGCell.On = !KGCell.On;
        }

        void OnLBCellChanged(object sender, EventArgs e)
        {
            if (LBCell.On)
            {
                KGCell.On = false;
                unit.Weight = 1;

            }
            else
            {
                KGCell.On = true;
                unit.Weight = 0;
            }

            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnLBCellTapped(object sender, EventArgs e)
        {
            LBCell.On = !LBCell.On;
        }

        /// <summary>
        /// H24 on or H12 off stores TimeForat 0; the opposite stores 1.
        /// </summary>
        void OnH24CellChanged(object sender, EventArgs e)
        {
            if (H24Cell.On)
            {
                H12Cell.On = false;
                unit.TimeForat = 0;

            }
            else
            {
                H12Cell.On = true;
                unit.TimeForat = 1;
            }

            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnH24CellTapped(object sender, EventArgs e)
        {
            H24Cell.On = !H24Cell.On;
        }

        void OnH12CellChanged(object sender, EventArgs e)
        {
            if (H12Cell.On)
            {
                H24Cell.On = false;
                unit.TimeForat = 1;

            }
            else
            {
                H24Cell.On = true;
                unit.TimeForat = 0;
            }

            // Saves the full record again, including the unchanged distance and weight values.
            SqliteUtil.Current.UpdateC01K04Unit(unit);
        }

        void OnH12CellTapped(object sender, EventArgs e)
        {
            H12Cell.On = !H12Cell.On;
        }
    }
}
