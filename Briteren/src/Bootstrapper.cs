using Mvvmicro;

namespace Briteren
{
    /// <summary>
    /// Registers the view models the pages fetch from the container. Each is one shared instance,
    /// so its static Instance is the object its page binds; it is built on first use, after the
    /// tables exist.
    /// </summary>
    public static class Bootstrapper
    {
        public static void Initialize()
        {
            DoSportViewModel doSport = null;
            Container.Default.Register<DoSportViewModel>(c => doSport ?? (doSport = new DoSportViewModel()));
            HomeViewModel home = null;
            Container.Default.Register<HomeViewModel>(c => home ?? (home = new HomeViewModel()));
            MineViewModel mine = null;
            Container.Default.Register<MineViewModel>(c => mine ?? (mine = new MineViewModel()));
            SleepViewModel sleep = null;
            Container.Default.Register<SleepViewModel>(c => sleep ?? (sleep = new SleepViewModel()));
            HeartDetailViewModel heartDetail = null;
            Container.Default.Register<HeartDetailViewModel>(c => heartDetail ?? (heartDetail = new HeartDetailViewModel()));
        }
    }
}
