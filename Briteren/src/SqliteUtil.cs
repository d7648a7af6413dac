/*
 * Wraps the app's one SQLite connection in query and save helpers for the watch's record tables.
 * Callers reach it through Current and call CreateAllTables so the tables exist before any query.
 * Most UpdateX methods follow one upsert pattern: look up an existing row by a matching key (Id,
 * Date, Date plus Hour, StartTime, Sdate or packname), insert when none is found and update
 * otherwise, catching and dropping database exceptions. QueryX(int Id) returns null when there is
 * no row, and the upsert methods depend on that null. Most parameterless QueryX methods instead
 * return the first stored row or a new default object.
 */
using Briteren.Protocol;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Briteren
{
    /// <summary>
    /// Holds no instance state: every instance works through the static db, so any instance Current
    /// returns behaves the same.
    /// </summary>
    public class SqliteUtil
    {
        /// <summary>
        /// Assigned only inside Current, on its first read, and never cleared afterwards.
        /// </summary>
        private static SqliteUtil baseSqlite;
        /// <summary>
        /// Being static readonly, this can be assigned only in the static constructor below, and it
        /// is shared by every instance of the class.
        /// </summary>
        private static readonly SQLite.SQLiteConnection db = null;

        public static SqliteUtil Current
        {
            get
            {
                // This lazy singleton has no lock. Two threads that arrive first together can each
                // create an instance, but they all share the same static db.
                if (baseSqlite == null) baseSqlite = new SqliteUtil();
                return baseSqlite;
            }
        }

        /// <summary>
        /// An exception thrown while opening the connection surfaces as a
        /// TypeInitializationException. After that, the type stays unusable for the rest of the
        /// process.
        /// </summary>
        static SqliteUtil()
        {
            // The connection is opened once per process, from the platform ISQLite service
            // registered with DependencyService. That service must be registered before this class
            // is first touched.
            if (db == null) db = DependencyService.Get<ISQLite>().GetConnection();
        }

        /// <summary>
        /// Table creation errors are swallowed. If one batch fails, the batches after it are
        /// skipped, and callers get no signal.
        /// </summary>
        public void CreateAllTables()
        {
            // sqlite-net's CreateTables creates missing tables and adds missing columns to
            // existing ones. Repeating this call at each start therefore leaves stored rows in
            // place.
            try
            {
                // Each CreateTables call takes at most five types, which is why the tables are
                // grouped in fives.
                db.CreateTables<C01K01Clock, C01K02Goal, C01K03UserInfo, C01K04Unit, C01K05Seat>();
                db.CreateTables<C01K06ANP, C01K07ANPPara, C01K08LeftRightHands, C01K09System, C01K0ANotify>();
                db.CreateTables<C01K0BHeartAlert, C01K0CHeartTraceMode, C01K0DFind, C01K0ERestore, C01K0FProfile>();
                db.CreateTables<C01K10ANCS, C01K11YYJL, C01K12LANG, C01K13HandUp, C01K14Display>();
                db.CreateTables<C01K15Color, C01K16BloodRange, C01K17BtName, C01K18SensorHZ, C01K19IdleStyle>();
                db.CreateTables<C01K1ASleepRemind, C01K1BDataGrab, C01K1CBloodMode, C01K1DSleep, C06K01RealTimeHeart>();
                db.CreateTables<C05K02Sport, C05K03Sleep, C05K05Heart, C05K07Blood, C06K06RealTimeMove>();
                // Health feeds HomeViewModel.Healths through QueryHealths and QueryHealthsByDate.
                // A failure in any earlier batch leaves that list with no Health table to read.
                db.CreateTables<Sport, Health, C01K13MotionLight, BtInfo, C06K0CTodayMove>();
                db.CreateTables<C06K17RealTimeTemp, C05K19Notify, Setting, NotifyApp, C03K12TodayWeather>();
            }
            catch (System.Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns the first row for that yyyyMMdd day, or null. UpdateHealth uses the null to
        /// choose insert over update. Date has no unique index in Health, so if duplicates exist,
        /// which one comes back depends on SQLite's scan order.
        /// </summary>
        public Health QueryHealth(uint date)
        {
            return db.Query<Health>("SELECT * FROM Health WHERE Date = ?", date).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the Health table has no rows.
        /// </summary>
        public Health QueryHealthFirst()
        {
            // "limit 0,1" means offset 0, count 1, so this returns the oldest Health row.
            return db.Query<Health>("SELECT * FROM Health order by Date ASC limit 0,1").FirstOrDefault();
        }

        /// <summary>
        /// HomeViewModel calls this with 30 and 0 and gets the newest 30 days. QueryHealths(30, 30)
        /// would give the next 30, rows 31 to 60 counting from the newest. SQLite treats a negative
        /// count as no limit.
        /// </summary>
        public List<Health> QueryHealths(int pageSize, int offset)
        {
            // SQLite takes LIMIT offset,count, so offset is bound before pageSize. The results run
            // newest first.
            return db.Query<Health>("SELECT * FROM Health order by Date Desc limit ?,?", offset, pageSize).ToList();
        }

        /// <summary>
        /// Both bounds are inclusive and compared as plain numbers. This works because yyyyMMdd
        /// values sort in calendar order, so the first and last day of a month cover that whole
        /// month. A start greater than end matches no rows.
        /// </summary>
        public List<Health> QueryHealthsByDate(uint start, uint end)
        {
            return db.Query<Health>("SELECT * FROM Health where Date>=? and Date<=? order by Date Desc", start, end).ToList();
        }

        /// <summary>
        /// Saves the items in list order through UpdateHealth. An insert or update error on one
        /// item is caught there, so the remaining items are still saved. A null list throws at the
        /// foreach.
        /// </summary>
        public void UpdateHealths(List<Health> lists)
        {
            foreach (var item in lists)
            {
                UpdateHealth(item);
            }
        }

        public void UpdateHealth(Health model)
        {
            // A Health row is matched by Date, not by Id. The Update call therefore depends on
            // model already holding the stored row's Id, because Id is not copied across here as
            // it is in the other Update methods.
            var modelExit = QueryHealth(model.Date);
            if (modelExit == null)
            {
                try
                {
                    // Health's Id is AutoIncrement, so SQLite gives a new day's row the next free
                    // Id, whatever the model held.
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }



        /// <summary>
        /// Returns null when no row has this Id, which is the signal UpdateGoal uses to insert.
        /// </summary>
        public C01K02Goal QueryGoal(int id)
        {
            return db.Query<C01K02Goal>("SELECT * FROM C01K02Goal WHERE Id = ?", id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first stored goal row. When the table is empty it returns a freshly built
        /// C01K02Goal, so callers never get null.
        /// </summary>
        public C01K02Goal QueryGoal()
        {
            var item = new C01K02Goal();
            var stored = db.Query<C01K02Goal>("SELECT * FROM C01K02Goal").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Each item goes through UpdateGoal on its own, so the items are matched, inserted or
        /// updated one at a time.
        /// </summary>
        public void UpdateGoals(List<C01K02Goal> lists)
        {
            foreach (var item in lists)
            {
                UpdateGoal(item);
            }
        }

        /// <summary>
        /// Matched by Id alone. A model whose Id matches no row is inserted as its own row, and
        /// QueryGoal() then returns just the first row it finds.
        /// </summary>
        public void UpdateGoal(C01K02Goal model)
        {

            var modelExit = QueryGoal(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    // modelExit was found by this same Id, so this assignment leaves Id unchanged.
                    // The line keeps the pattern used by the lookups on other keys.
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }



        /// <summary>
        /// Returns null when no profile has this Id.
        /// </summary>
        public C01K03UserInfo QueryUserInfo(int Id)
        {
            return db.Query<C01K03UserInfo>("SELECT * FROM C01K03UserInfo WHERE Id = ?", Id).FirstOrDefault();
        }

        public C01K03UserInfo QueryUserInfo()
        {
            // When no profile is stored, a default of weight 60 and height 170 is returned.
            // Callers never receive null.
            var item = new C01K03UserInfo()
            {
                Weight = 60,
                Height = 170
            };
            var stored = db.Query<C01K03UserInfo>("SELECT * FROM C01K03UserInfo").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// item is a C01K03UserInfo, not a list, so the call below resolves to the single-item
        /// overload rather than to this method.
        /// </summary>
        public void UpdateUserInfo(List<C01K03UserInfo> lists)
        {
            foreach (var item in lists)
            {
                UpdateUserInfo(item);
            }
        }

        public void UpdateUserInfo(C01K03UserInfo model)
        {

            // This lookup returns null when no row matches, unlike QueryUserInfo(). That is what
            // lets the insert branch run.
            var modelExit = QueryUserInfo(model.Id);
            if (modelExit == null)
            {
                try
                {
                    // The row is stored as given. The 60 and 170 defaults from QueryUserInfo() are
                    // never written to the table by that method itself.
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// C01K13MotionLight has a plain primary key with no AutoIncrement, so the Id looked up is
        /// exactly the one the caller put on the model.
        /// </summary>
        public C01K13MotionLight QueryMotionLight(int Id)
        {
            return db.Query<C01K13MotionLight>("SELECT * FROM C01K13MotionLight WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// When nothing is stored, a default with OnOff false is returned.
        /// </summary>
        public C01K13MotionLight QueryMotionLight()
        {
            var item = new C01K13MotionLight()
            {
                OnOff = false
            };
            var stored = db.Query<C01K13MotionLight>("SELECT * FROM C01K13MotionLight").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        public void UpdateMotionLight(List<C01K13MotionLight> lists)
        {
            foreach (var item in lists)
            {
                UpdateMotionLight(item);
            }
        }

        /// <summary>
        /// Since the Id is not auto-assigned, a model built fresh with Id 0 is inserted under key 0
        /// the first time. A later fresh model with Id 0 finds that row and updates it. Repeated
        /// saves of new objects therefore keep a single row.
        /// </summary>
        public void UpdateMotionLight(C01K13MotionLight model)
        {

            var modelExit = QueryMotionLight(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Returns null when that day has no row yet for this hour.
        /// </summary>
        public Sport QuerySport(uint date, byte hour)
        {
            return db.Query<Sport>("SELECT * FROM Sport WHERE Date = ? and Hour= ?", date, hour).FirstOrDefault();
        }

        /// <summary>
        /// Returns one day's hourly rows ordered by Hour. Hours with no row are absent, so the list
        /// can have fewer than 24 entries, or none.
        /// </summary>
        public List<Sport> QuerySports(uint date)
        {
            return db.Query<Sport>("SELECT * FROM Sport Where Date=? order by Hour", date).ToList();
        }

        /// <summary>
        /// Saves each hourly slot in list order, one upsert per item.
        /// </summary>
        public void UpdateSports(List<Sport> lists)
        {
            foreach (var item in lists)
            {
                UpdateSport(item);
            }
        }

        public void UpdateSport(Sport model)
        {

            // An hourly sport slot is matched by Date plus Hour. Copying the stored Id lets Update
            // target that existing row.
            var modelExit = QuerySport(model.Date, model.Hour);
            if (modelExit == null)
            {
                try
                {
                    // The first save for a given Date and Hour adds the slot. Later saves for that
                    // pair update it in place.
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Returns null when no weather row has this Id.
        /// </summary>
        public C03K12TodayWeather QueryC03K12TodayWeather(int Id)
        {
            return db.Query<C03K12TodayWeather>("SELECT * FROM C03K12TodayWeather WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Unlike most parameterless queries here, this returns null, not a default object, when no
        /// weather has been saved.
        /// </summary>
        public C03K12TodayWeather QueryC03K12TodayWeather()
        {
            return db.Query<C03K12TodayWeather>("SELECT * FROM C03K12TodayWeather").FirstOrDefault();
        }

        public void UpdateC03K12TodayWeather(C03K12TodayWeather model)
        {
            // The weather table keeps a single row. Forcing Id to 1 makes every save overwrite
            // that row.
            model.Id = 1;
            var modelExit = QueryC03K12TodayWeather(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Returns null when no record starts at exactly this StartTime value. UpdateC05K02Sport
        /// relies on that null to insert.
        /// </summary>
        public C05K02Sport QueryC05K02SportByStartTime(uint StartTime)
        {
            return db.Query<C05K02Sport>("SELECT * FROM C05K02Sport WHERE StartTime= ?", StartTime).FirstOrDefault();
        }

        public List<C05K02Sport> QueryC05K02SportsOneDay(uint date)
        {
            // The date is a yyyyMMdd number: 20240315 / 10000 = 2024, (20240315 % 10000) / 100 =
            // 3, 20240315 % 100 = 15. Both bounds are built from that day and end at 23:59:59, so
            // the range covers one calendar day inclusively. A value that isn't a valid date makes
            // the DateTime constructor throw, and nothing here catches it.
            var dayStart = DatetimeToTimestamp.GetTimeStamp(new DateTime((int)date / 10000, (int)(date % 10000) / 100, (int)date % 100, 0, 0, 0));
            var dayEnd = DatetimeToTimestamp.GetTimeStamp(new DateTime((int)date / 10000, (int)(date % 10000) / 100, (int)date % 100, 23, 59, 59));
            // A record is placed on a day by its StartTime alone. One that starts before midnight
            // and stops after it is counted only for the day it started.
            return db.Query<C05K02Sport>("SELECT * FROM C05K02Sport Where StartTime >=? and StartTime<=? order by StartTime", dayStart, dayEnd).ToList();
        }

        /// <summary>
        /// Returns the records not yet counted into Health and Sport, oldest first. Per
        /// C05K02Sport, those are the ones with IsCal 0.
        /// </summary>
        public List<C05K02Sport> QueryC05K02SportsNoCal()
        {
            // IsCal is compared as 0, so the stored field must map to an integer or boolean
            // column.
            return db.Query<C05K02Sport>("SELECT * FROM C05K02Sport Where IsCal == 0 order by StartTime").ToList();
        }

        /// <summary>
        /// Each record is upserted by StartTime, so resending the same upload leaves the row count
        /// unchanged.
        /// </summary>
        public void UpdateC05K02Sports(List<C05K02Sport> lists)
        {
            foreach (var item in lists)
            {
                UpdateC05K02Sport(item);
            }
        }

        public void UpdateC05K02Sport(C05K02Sport model)
        {

            // A workout is identified by its StartTime. Copying the found Id makes Update rewrite
            // that row instead of adding a duplicate.
            var modelExit = QueryC05K02SportByStartTime(model.StartTime);
            // These Console lines only write trace output and have no effect on the save.
            Console.WriteLine("UpdateC05K02Sport");
            if (modelExit == null)
            {
                Console.WriteLine("modelExit == null");
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// sqlite-net's Delete removes the row by the model's primary key, so model must carry the
        /// stored Id. A model whose Id has no row deletes nothing.
        /// </summary>
        public void DelteC05K02Sport(C05K02Sport model)
        {
            try
            {
                db.Delete(model);
            }
            catch (Exception ex)
            {

            }
        }


        /// <summary>
        /// Returns all stored notifications, newest Timestamp first.
        /// </summary>
        public List<C05K19Notify> QueryC05K19Notify()
        {
            return db.Query<C05K19Notify>("SELECT * FROM C05K19Notify order by Timestamp desc").ToList();
        }

        /// <summary>
        /// Returns null when no notification has this Timestamp, which is the case that lets
        /// UpdateC05K19Notify insert.
        /// </summary>
        public C05K19Notify QueryC05K19NotifyByTimestamp(uint Timestamp)
        {
            return db.Query<C05K19Notify>("SELECT * FROM C05K19Notify WHERE Timestamp= ?", Timestamp).FirstOrDefault();
        }

        public void UpdateC05K19Notify(C05K19Notify model)
        {

            // Notifications are insert-only, keyed by Timestamp. Two notifications with the same
            // Timestamp keep only the first one.
            var modelExit = QueryC05K19NotifyByTimestamp(model.Timestamp);
            // A trace line only; it does not affect the insert.
            Console.WriteLine("UpdateC05K19Notify:time={0},pkg={1}", model.Timestamp, model.pkg);
            if (modelExit == null)
            {
                Console.WriteLine("modelExit == null");
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// As with DelteC05K02Sport, the row is found by the model's primary key, and any error is
        /// caught here.
        /// </summary>
        public void DelteC05K19Notify(C05K19Notify model)
        {
            Console.WriteLine("DelteC05K19Notify");
            try
            {
                db.Delete(model);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Returns null when no move row has this Id.
        /// </summary>
        public C06K06RealTimeMove QueryC06K06RealTimeMove(int Id)
        {
            return db.Query<C06K06RealTimeMove>("SELECT * FROM C06K06RealTimeMove WHERE Id = ?", Id).FirstOrDefault();
        }

        public List<C06K06RealTimeMove> QueryC06K06RealTimeMoveByStartTime(uint StartTime)
        {
            // More than one move row can share a StartTime. Ordering by Id returns them in
            // insertion order.
            return db.Query<C06K06RealTimeMove>("SELECT * FROM C06K06RealTimeMove WHERE StartTime= ? order by Id asc", StartTime).ToList();
        }


        /// <summary>
        /// The query has no ORDER BY, so when several rows exist, which one comes first is up to
        /// SQLite. An empty table yields a new default object.
        /// </summary>
        public C06K06RealTimeMove QueryC06K06RealTimeMove()
        {
            var item = new C06K06RealTimeMove();
            var stored = db.Query<C06K06RealTimeMove>("SELECT * FROM C06K06RealTimeMove").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Each item is upserted by its own Id through the single-item overload.
        /// </summary>
        public void UpdateC06K06RealTimeMove(List<C06K06RealTimeMove> lists)
        {
            foreach (var item in lists)
            {
                UpdateC06K06RealTimeMove(item);
            }
        }

        /// <summary>
        /// Matched by Id. Rows read back through the StartTime query keep their Ids and so update
        /// in place, while a model whose Id has no row is inserted.
        /// </summary>
        public void UpdateC06K06RealTimeMove(C06K06RealTimeMove model)
        {

            var modelExit = QueryC06K06RealTimeMove(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Returns null when no row has this Id.
        /// </summary>
        public C06K0CTodayMove QueryC06K0CTodayMove(int Id)
        {
            return db.Query<C06K0CTodayMove>("SELECT * FROM C06K0CTodayMove WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Returns null, not a default object, when nothing has been saved, like the weather query.
        /// </summary>
        public C06K0CTodayMove QueryC06K0CTodayMove()
        {
            return db.Query<C06K0CTodayMove>("SELECT * FROM C06K0CTodayMove").FirstOrDefault();
        }

        public void UpdateC06K0CTodayMove(C06K0CTodayMove model)
        {
            // The today-move table keeps a single row. Forcing Id to 1 makes every save replace
            // it.
            model.Id = 1;
            var modelExit = QueryC06K0CTodayMove(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Returns null when no heart sample has this Id.
        /// </summary>
        public C06K01RealTimeHeart QueryC06K01RealTimeHeart(int Id)
        {
            return db.Query<C06K01RealTimeHeart>("SELECT * FROM C06K01RealTimeHeart WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Provides the StartTime lookup that UpdateC06K01RealTimeHeart uses to drop repeated
        /// samples. Returns null when the StartTime is new.
        /// </summary>
        public C06K01RealTimeHeart QueryC06K01RealTimeHeartByStartTime(uint StartTime)
        {
            return db.Query<C06K01RealTimeHeart>("SELECT * FROM C06K01RealTimeHeart WHERE StartTime= ?", StartTime).FirstOrDefault();
        }

        /// <summary>
        /// The query has no ORDER BY, so this is the first row SQLite returns, not necessarily the
        /// latest sample. An empty table gives a new default object.
        /// </summary>
        public C06K01RealTimeHeart QueryC06K01RealTimeHeart()
        {
            var item = new C06K01RealTimeHeart();
            var stored = db.Query<C06K01RealTimeHeart>("SELECT * FROM C06K01RealTimeHeart").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Samples go one by one through the single-item overload, so repeats within the list are
        /// dropped as well.
        /// </summary>
        public void UpdateC06K01RealTimeHeart(List<C06K01RealTimeHeart> lists)
        {
            foreach (var item in lists)
            {
                UpdateC06K01RealTimeHeart(item);
            }
        }

        public void UpdateC06K01RealTimeHeart(C06K01RealTimeHeart model)
        {

            // Heart samples are only ever inserted. A sample whose StartTime already exists is
            // dropped, not merged.
            var modelExit = QueryC06K01RealTimeHeartByStartTime(model.StartTime);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        public List<C06K01RealTimeHeart> QueryC06K01RealTimeHeartToday()
        {
            // The date part is cut from the culture-formatted string at its first space, then
            // parsed back, which yields local midnight of today. This relies on the current
            // culture putting the date before a space. The query uses StartTime > midnight, so a
            // row stamped exactly at midnight is left out.
            var time = DateTime.Now.ToString();
            var datePart = time.Substring(0, time.IndexOf(" "));
            var todayStart = Convert.ToDateTime(datePart);
            var timestamp = (uint)DatetimeToTimestamp.GetTimeStamp(todayStart);
            // Rows come newest first, so the first element, if any, is the latest reading taken
            // today.
            return db.Query<C06K01RealTimeHeart>("SELECT * FROM C06K01RealTimeHeart where StartTime>? order by StartTime desc", timestamp).ToList();
        }


        /// <summary>
        /// Unlike the Today query, this filters on the stored Date column, not a StartTime range,
        /// and returns the samples oldest first.
        /// </summary>
        public List<C06K01RealTimeHeart> QueryC06K01RealTimeHeartByDate(uint day)
        {
            return db.Query<C06K01RealTimeHeart>("SELECT * FROM C06K01RealTimeHeart where Date=? order by StartTime asc", day).ToList();
        }

        /// <summary>
        /// Returns null when no temperature sample has this Id.
        /// </summary>
        public C06K17RealTimeTemp QueryC06K17RealTimeTemp(int Id)
        {
            return db.Query<C06K17RealTimeTemp>("SELECT * FROM C06K17RealTimeTemp WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Ordering by Id means the earliest inserted row is returned if several share a StartTime.
        /// </summary>
        public C06K17RealTimeTemp QueryC06K17RealTimeTempByStartTime(uint StartTime)
        {
            return db.Query<C06K17RealTimeTemp>("SELECT * FROM C06K17RealTimeTemp WHERE StartTime= ? order by Id asc", StartTime).FirstOrDefault();
        }

        public C06K17RealTimeTemp QueryC06K17RealTimeTemp()
        {
            var item = new C06K17RealTimeTemp();
            // This returns the most recent temperature sample, or an empty object when the table
            // is empty.
            var stored = db.Query<C06K17RealTimeTemp>("SELECT * FROM C06K17RealTimeTemp order by StartTime desc").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Each sample is inserted only when its StartTime is new, through the single-item
        /// overload.
        /// </summary>
        public void UpdateC06K17RealTimeTemp(List<C06K17RealTimeTemp> lists)
        {
            foreach (var item in lists)
            {
                UpdateC06K17RealTimeTemp(item);
            }
        }

        public void UpdateC06K17RealTimeTemp(C06K17RealTimeTemp model)
        {

            // Temperature samples are insert-only, keyed by StartTime, so a repeated StartTime is
            // ignored.
            var modelExit = QueryC06K17RealTimeTempByStartTime(model.StartTime);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        public List<C06K17RealTimeTemp> QueryC06K17RealTimeTempToday()
        {
            // This finds today's local midnight the same way as the heart query above: it cuts the
            // formatted date at the first space and parses it back. Rows are ordered by Id, not by
            // StartTime, so the order is insertion order.
            var time = DateTime.Now.ToString();
            var datePart = time.Substring(0, time.IndexOf(" "));
            var todayStart = Convert.ToDateTime(datePart);
            var timestamp = (uint)DatetimeToTimestamp.GetTimeStamp(todayStart);
            // Rows come newest inserted first. That matches newest StartTime only when samples
            // were stored in time order.
            return db.Query<C06K17RealTimeTemp>("SELECT * FROM C06K17RealTimeTemp where StartTime>? order by Id desc", timestamp).ToList();
        }



        /// <summary>
        /// Returns null when no BtInfo has this Id.
        /// </summary>
        public BtInfo QueryBtInfo(int Id)
        {
            return db.Query<BtInfo>("SELECT * FROM BtInfo WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// An empty BtInfo has Id 0 and null Name, Guid and ServiceID. A caller must test those
        /// fields, not test for null, to learn whether a watch is bound.
        /// </summary>
        public BtInfo QueryBtInfo()
        {
            var item = new BtInfo();
            var stored = db.Query<BtInfo>("SELECT * FROM BtInfo").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        public void UpdateBtInfo(List<BtInfo> lists)
        {
            foreach (var item in lists)
            {
                UpdateBtInfo(item);
            }
        }

        /// <summary>
        /// BtInfo's Id is AutoIncrement, so a freshly built BtInfo with Id 0 finds no row and is
        /// inserted as a new row with a new Id. Updating the bound watch instead needs the Id read
        /// back from QueryBtInfo().
        /// </summary>
        public void UpdateBtInfo(BtInfo model)
        {

            var modelExit = QueryBtInfo(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Returns null when no Setting has this Id.
        /// </summary>
        public Setting QuerySetting(int Id)
        {
            return db.Query<Setting>("SELECT * FROM Setting WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first stored Setting, or a freshly built one when the table is empty, so
        /// callers always get an object.
        /// </summary>
        public Setting QuerySetting()
        {
            var item = new Setting();
            var stored = db.Query<Setting>("SELECT * FROM Setting").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Each item is upserted by its own Id through the single-item overload.
        /// </summary>
        public void UpdateSetting(List<Setting> lists)
        {
            foreach (var item in lists)
            {
                UpdateSetting(item);
            }
        }

        /// <summary>
        /// Matched by Id. A model loaded through QuerySetting() keeps its Id and is updated in
        /// place. A new Setting whose Id has no row is inserted.
        /// </summary>
        public void UpdateSetting(Setting model)
        {

            var modelExit = QuerySetting(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Returns null when no unit row has this Id.
        /// </summary>
        public C01K04Unit QueryC01K04Unit(int Id)
        {
            return db.Query<C01K04Unit>("SELECT * FROM C01K04Unit WHERE Id = ?", Id).FirstOrDefault();
        }

        /// <summary>
        /// Returns the first stored unit row, or a freshly built C01K04Unit when none exists.
        /// </summary>
        public C01K04Unit QueryC01K04Unit()
        {
            var item = new C01K04Unit();
            var stored = db.Query<C01K04Unit>("SELECT * FROM C01K04Unit").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        public void UpdateC01K04Unit(List<C01K04Unit> lists)
        {
            foreach (var item in lists)
            {
                UpdateC01K04Unit(item);
            }
        }

        /// <summary>
        /// Matched by Id, following the same insert-or-update pattern as UpdateSetting.
        /// </summary>
        public void UpdateC01K04Unit(C01K04Unit model)
        {

            var modelExit = QueryC01K04Unit(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// Returns null when no sleep setting has this Id.
        /// </summary>
        public C01K1DSleep QueryC01K1DSleep(int Id)
        {
            return db.Query<C01K1DSleep>("SELECT * FROM C01K1DSleep WHERE Id = ?", Id).FirstOrDefault();
        }


        /// <summary>
        /// Returns the first stored sleep setting, or a freshly built C01K1DSleep when the table is
        /// empty.
        /// </summary>
        public C01K1DSleep QueryC01K1DSleep()
        {
            var item = new C01K1DSleep();
            var stored = db.Query<C01K1DSleep>("SELECT * FROM C01K1DSleep").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        public void UpdateC01K1DSleep(List<C01K1DSleep> lists)
        {
            foreach (var item in lists)
            {
                UpdateC01K1DSleep(item);
            }
        }

        /// <summary>
        /// Matched by Id. A model with an Id that has no row is inserted as a new row.
        /// </summary>
        public void UpdateC01K1DSleep(C01K1DSleep model)
        {

            var modelExit = QueryC01K1DSleep(model.Id);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Paging works as in QueryHealths, with offset bound first. QueryC05K03Sleep(7, 0) returns
        /// the seven latest nights, newest Sdate first.
        /// </summary>
        public List<C05K03Sleep> QueryC05K03Sleep(int pageSize, int offset)
        {
            return db.Query<C05K03Sleep>("SELECT * FROM C05K03Sleep order by Sdate Desc limit ?,?", offset, pageSize).ToList();
        }

        /// <summary>
        /// Returns null when that night has no record. If several rows share the Sdate, which one
        /// comes first is up to SQLite.
        /// </summary>
        public C05K03Sleep QueryC05K03Sleep(uint Sdate)
        {
            return db.Query<C05K03Sleep>("SELECT * FROM C05K03Sleep WHERE Sdate = ?", Sdate).FirstOrDefault();
        }

        /// <summary>
        /// StartTime is hhmm, so a night that began at 23:30 is matched with 2330.
        /// </summary>
        public C05K03Sleep QueryC05K03Sleep(uint Sdate, ushort StartTime)
        {
            return db.Query<C05K03Sleep>("SELECT * FROM C05K03Sleep WHERE Sdate = ? And StartTime = ?", Sdate, StartTime).FirstOrDefault();
        }

        /// <summary>
        /// The query has no ORDER BY, so this is whichever row SQLite returns first. An empty table
        /// gives a new default object.
        /// </summary>
        public C05K03Sleep QueryC05K03Sleep()
        {
            var item = new C05K03Sleep();
            var stored = db.Query<C05K03Sleep>("SELECT * FROM C05K03Sleep").FirstOrDefault();
            if (stored == null) return item;
            else return stored;
        }

        /// <summary>
        /// Nights are upserted one by one, each matched by Sdate.
        /// </summary>
        public void UpdateC05K03Sleep(List<C05K03Sleep> lists)
        {
            foreach (var item in lists)
            {
                UpdateC05K03Sleep(item);
            }
        }

        public void UpdateC05K03Sleep(C05K03Sleep model)
        {

            // Sleep rows are matched by Sdate alone, even though the overload with StartTime
            // exists. A second record for the same Sdate replaces the first one instead of being
            // added.
            var modelExit = QueryC05K03Sleep(model.Sdate);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    model.Id = modelExit.Id;
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Returns every stored app in no set order.
        /// </summary>
        public List<NotifyApp> QueryNotifyApp()
        {
            return db.Query<NotifyApp>("SELECT * FROM NotifyApp").ToList();
        }

        /// <summary>
        /// packname is compared with SQLite's default text comparison, which is case-sensitive.
        /// Returns null when no app has that name.
        /// </summary>
        public NotifyApp QueryNotifyAppByPackname(string packname)
        {
            return db.Query<NotifyApp>("SELECT * FROM NotifyApp where packname=?", packname).FirstOrDefault();
        }

        public void UpdateNotifyApp(NotifyApp model)
        {

            // The match is by packname, but the stored Id is not copied into model before Update.
            // Update goes by the model's own Id.
            var modelExit = QueryNotifyAppByPackname(model.packname);
            if (modelExit == null)
            {
                try
                {
                    db.Insert(model);
                }
                catch (Exception ex)
                {

                }
            }
            else
            {
                try
                {
                    db.Update(model);
                }
                catch (Exception ex)
                {

                }
            }

        }


    }
}
