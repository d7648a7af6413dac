/*
 * Exposes the current step, distance, calorie and minute goals from GoalViewModel.Current as
 * strings, read afresh on each access. Constructing one stores it in the static Instacne.
 */
using Mvvmicro;

namespace Briteren
{
    public class SetGoalViewModel : ViewModelBase
    {
        public static SetGoalViewModel Instacne;
        public SetGoalViewModel()
        {
            Instacne = this;
        }


        /// <summary>
        /// No change notices are raised here, so a view shows new goals only when it reads these
        /// properties again.
        /// </summary>
        public string StepGoal
        {
            get
            {
                return GoalViewModel.Current.Step.ToString();
            }
        }
        public string DistanceGoal
        {
            get
            {
                return GoalViewModel.Current.Distance.ToString();
            }
        }
        public string KCalGoal
        {
            get
            {
                return GoalViewModel.Current.Kcal.ToString();
            }
        }
        public string TotalMinGoal
        {
            get
            {
                return GoalViewModel.Current.Minutes.ToString();
            }
        }
    }
}
