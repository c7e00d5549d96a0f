/*
 * Tests of the runner's models: the audio-cue language list, English fallback for texts, stats
 * over activities in an emptied database, live chart data, when and what audio cues speak, climb
 * counting, and stored settings. Several tests rewrite the shared running context and the user's
 * cue settings, so the constructor snapshots them and Dispose puts them back. xUnit builds a new
 * instance for each test, so every test gets its own snapshot and restore. Tests that need a run
 * in progress build it through RunAt.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using BravoLia.Commons.Abstractions;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.Models.Reporting;
using BravoLia.Runner.Commons.Models.Running;
using BravoLia.Runner.Commons.Models.Utilities;
using MvvmCross;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;

namespace BravoLia.Runner.Tests
{
    public class RunnerModelsTests : IDisposable
    {
        // What the running tests replace in the app's running context and the user's cue settings, put back after each.
        private readonly RunningDataContext _running = RunningDataContext.Instance;
        /// <summary>
        /// Holds the list objects themselves, not copies; the tests below assign new lists rather
        /// than changing these, so restoring the references brings the originals back.
        /// </summary>
        private readonly (RunningStatus, FitnessActivity, System.Collections.Generic.List<LocalFitnessActivityPoint>, System.Collections.Generic.List<LocalHeartActivityPoint>) _run;
        private readonly (bool, int, double) _cues;

        public RunnerModelsTests()
        {
            // European units make distances read in kilometers, which the expected spoken texts
            // and the stats totals below rely on. Dispose does not put this back.
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            _run = (_running.RunningStatus, _running.FitnessActivity, _running.LocalFitnessActivityPoints, _running.LocalHeartActivityPoints);
            var settings = UserManager.Instance.User.Settings;
            _cues = (settings.Audio_Cue, settings.Audio_Cue_SelectedFrequencyTypeId, settings.Audio_Cue_SelectedFrequencyDisplayValue);
        }

        public void Dispose()
        {
            (_running.RunningStatus, _running.FitnessActivity, _running.LocalFitnessActivityPoints, _running.LocalHeartActivityPoints) = _run;
            var settings = UserManager.Instance.User.Settings;
            (settings.Audio_Cue, settings.Audio_Cue_SelectedFrequencyTypeId, settings.Audio_Cue_SelectedFrequencyDisplayValue) = _cues;
        }

        [Fact]
        public void DisplayNamesComeFromTheEnglishTexts()
        {
            var cues = new AudioCuesList();

            // A known culture gets its own name; an unknown one such as "xx-XX" falls back to the
            // English entry.
            Assert.Equal("French", cues.GetAudioCue("fr-CA").DisplayName);
            Assert.Equal("English", cues.GetAudioCue("xx-XX").DisplayName);
            Assert.Equal("Running", FitnessActivityType.GetTypeById(FitnessActivityType.TYPEID_RUNNING).TraslatedName);
        }

        [Fact]
        public void ANonEnglishDisplayLanguageFallsBackToEnglish()
        {
            var locale = Java.Util.Locale.Default;
            Java.Util.Locale.Default = new Java.Util.Locale("it");
            // The language manager is registered again after the locale change, so the one in use
            // is made under Italian; the finally block registers a fresh one under the restored
            // locale.
            Mvx.IoCProvider.RegisterSingleton<ILanguageManager>(new LanguageManager());
            try
            {
                // A type key of its own, so no English load of "Shared" by another test can answer.
                TextLoader.Instance.LoadJsonFromResource("Shared.json", "SharedItalian");

                // With the locale Italian, the expected result is the English text, which shows
                // the fallback.
                Assert.Equal("I'm out on a run right now. Follow me live!", new FallbackLanguageBinder(TextLoader.DefaultResourcePathNamespace, "SharedItalian").GetText("String_LiveActivity_Twitter"));
            }
            finally
            {
                Java.Util.Locale.Default = locale;
                Mvx.IoCProvider.RegisterSingleton<ILanguageManager>(new LanguageManager());
            }
        }

        /// <summary>Two runs today (5 and 3 km) and a ride a year ago (10 km) in an empty database.</summary>
        private static DateTime MakeActivities()
        {
            // AddYears(-1) always falls in the previous calendar year, so the CurrentYear filter
            // below sees only today's two runs.
            var yearAgo = DateTime.Today.AddYears(-1);
            EmptyDatabase();
            // Totals: three activities, 18000 m and 1200 calories in all; today's pair makes 8000
            // m and 500 calories.
            foreach (var (start, meters, calories) in new[] { (DateTime.Today.AddHours(1), 5000.0, 300), (DateTime.Today.AddHours(2), 3000.0, 200), (yearAgo.AddHours(1), 10000.0, 700) })
            {
                DataContext.Instance.CreateFitnessActivity(new FitnessActivity
                {
                    FitnessActivityTypeId = (short)FitnessActivityType.TYPEID_RUNNING,
                    StartDate = start,
                    TotalDistance = meters,
                    TotalCalories = calories,
                    CreatedDateTime = start,
                    LastModifiedDateTime = start
                });
            }
            return yearAgo;
        }

        [Fact]
        public void StatsSummaryTotalsTheActivitiesOfTheWindow()
        {
            MakeActivities();
            var stats = new Stats();
            Stats.StatsSummaryCalculatedCompletedEventArgs summary = null;
            stats.StatsSummaryCalculatedCompleted += (sender, e) => summary = e;

            stats.CalculateStatsSummary(DataContext.Instance, Stats.FilterType.All);
            // The test expects Month 13 for the All filter, and today's month for CurrentYear.
            Assert.Equal((3.0, 18000.0, 1200.0, 13), (summary.TotalActivities, summary.TotalDistance, summary.TotalCalories, summary.Month));

            stats.CalculateStatsSummary(DataContext.Instance, Stats.FilterType.CurrentYear);
            Assert.Equal((2.0, 8000.0, 500.0, DateTime.Today.Month), (summary.TotalActivities, summary.TotalDistance, summary.TotalCalories, summary.Month));
        }

        [Theory]
        [InlineData(Stats.GroupByType.Day)]
        [InlineData(Stats.GroupByType.Week)]
        [InlineData(Stats.GroupByType.Month)]
        [InlineData(Stats.GroupByType.Year)]
        public void StatsGroupKilometersByPeriodNewestFirst(Stats.GroupByType groupBy)
        {
            var yearAgo = MakeActivities();
            var stats = new Stats();
            Stats.StatsByDateCalculatedCompletedEventArgs result = null;
            stats.StatsByDateCalculatedCompleted += (sender, e) => result = e;

            stats.CalculateStatsByDate(DataContext.Instance, Stats.ChartType.Distances, Stats.FilterType.All, groupBy);

            // Moves back to that week's Monday: Sunday (0) gives (0+6)%7 = 6 days back, Monday (1)
            // gives 0, so week slots are counted Monday to Monday.
            DateTime monday(DateTime day) => day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
            // The slot holding the year-old ride, counted back from today: its day count, whole
            // weeks between the two Mondays, 12 months, or one year.
            var yearAgoSlot = groupBy switch
            {
                Stats.GroupByType.Day => (DateTime.Today - yearAgo).Days,
                Stats.GroupByType.Week => (monday(DateTime.Today) - monday(yearAgo)).Days / 7,
                Stats.GroupByType.Month => 12,
                _ => 1
            };
            // Slot 0 is the newest period and holds today's 5 + 3 km; Item3 is compared in
            // kilometers to three decimals.
            Assert.Equal(8f, result.Distances[0].Item3, 3);
            Assert.Equal(10f, result.Distances[yearAgoSlot].Item3, 3);
            Assert.Equal(18f, result.Distances.Sum(slot => slot.Item3), 3);
        }

        [Fact]
        public void LiveStatsChartTheLastSecondsOfTheRun()
        {
            var running = RunningDataContext.Instance;
            running.RunningStatus = RunningStatus.STATUS_RUNNING;
            running.FitnessActivity = new FitnessActivity { LastModifiedDateTime = DateTime.Now.AddSeconds(-95) };
            // Heart readings every 10 s from 100 to 190, in a run that began 95 seconds ago.
            running.LocalHeartActivityPoints = Enumerable.Range(0, 10).Select(i => new LocalHeartActivityPoint { ActivityTimestamp = i * 10, Value = 100 + i * 10 }).ToList();
            // 2.5 m/s, that is 9 km/h, all along.
            running.LocalFitnessActivityPoints = Enumerable.Range(0, 20).Select(i => new LocalFitnessActivityPoint { ActivityTimestamp = i * 5, DistanceCovered = i * 12.5 }).ToList();

            var live = new LiveStats();

            // The expected series is 21 slots of 1 followed by the readings 110 through 190.
            Assert.Equal(Enumerable.Repeat(1, 21).Concat(new[] { 110, 120, 130, 140, 150, 160, 170, 180, 190 }), live.HeartRateData);
            Assert.Equal(190, live.HeartRateDataMax);
            // The expected speeds are six slots of 0.5, then 9 km/h (12.5 m every 5 s) for the
            // last four.
            Assert.Equal(new[] { 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 0.5f, 9f, 9f, 9f, 9f }, live.SpeedData.Select(speed => (float)Math.Round(speed, 3)));
        }

        /// <summary>
        /// Turns cues on with the given frequency type and value, and makes the shared context a
        /// running activity with the given distance, last modified the given seconds ago; the cue
        /// tests read that gap as the elapsed time.
        /// </summary>
        private static RunningDataContext RunAt(int seconds, double meters, int frequencyTypeId, double frequency)
        {
            var settings = UserManager.Instance.User.Settings;
            settings.Audio_Cue = true;
            settings.Audio_Cue_SelectedFrequencyTypeId = frequencyTypeId;
            settings.Audio_Cue_SelectedFrequencyDisplayValue = frequency;
            var running = RunningDataContext.Instance;
            running.RunningStatus = RunningStatus.STATUS_RUNNING;
            running.FitnessActivity = new FitnessActivity { TotalDistance = meters, LastModifiedDateTime = DateTime.Now.AddSeconds(-seconds) };
            running.LocalFitnessActivityPoints = new System.Collections.Generic.List<LocalFitnessActivityPoint>();
            running.LocalHeartActivityPoints = new System.Collections.Generic.List<LocalHeartActivityPoint>();
            // The speech culture comes from the user's chosen speech language, looked up in the
            // cue list.
            running.culture = new AudioCuesList().GetAudioCue(settings.SelectedSpeechLanguage);
            return running;
        }

        /// <summary>
        /// As these cases show, frequency type 0 counts minutes and type 1 kilometers: 130 s passes
        /// a 1-minute mark, 100 s is short of 2 minutes, 2500 m passes a kilometer, and 400 m is
        /// short of half a kilometer.
        /// </summary>
        [Theory]
        [InlineData(0, 1, 130, 0, true)]
        [InlineData(0, 2, 100, 0, false)]
        [InlineData(1, 1, 0, 2500, true)]
        [InlineData(1, 0.5, 0, 400, false)]
        public void AnAudioCueIsDueOnceABoundaryIsPassed(int frequencyTypeId, double frequency, int seconds, double meters, bool due)
        {
            var manager = new RunningAudioCueManager(RunAt(seconds, meters, frequencyTypeId, frequency));

            // Once a boundary has been reported, a second call does not report it again; true as
            // the first argument gives true, but true for both gives false.
            Assert.Equal(due, manager.ItsTimeForSpeak(false, false));
            Assert.False(manager.ItsTimeForSpeak(false, false));
            Assert.True(manager.ItsTimeForSpeak(true, false));
            Assert.False(manager.ItsTimeForSpeak(true, true));
        }

        [Fact]
        public async Task AScheduledCueSpeaksTheBoundaryTimeThenTheDistance()
        {
            // The first call records the boundary; the cue then speaks the boundary (2 minutes),
            // not the 130 s actually elapsed, followed by the distance.
            var manager = new RunningAudioCueManager(RunAt(130, 2500, 0, 1));
            manager.ItsTimeForSpeak(false, false);

            Assert.True(await manager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_SCHEDULED));
            Assert.Equal(" Time  2 minutes . distance 2.5 kilometers . ", global::Android.Host.Device.Spoken.Last());

            // With cues switched off, the started event is not spoken, but an on-demand cue still
            // is.
            UserManager.Instance.User.Settings.Audio_Cue = false;
            Assert.False(await manager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ACTIVITY_STARTED));
            Assert.True(await manager.Speak(RunningAudioCueManager.SpeakEvent.SPEAK_ONDEMAND));
        }

        /// <summary>
        /// Rises build from a base height until they exceed 30 m: 100 to 135 adds 35, exactly 30
        /// adds nothing, a drop to 90 moves the base so 125 adds 35, and 135 then 170 add 35 twice.
        /// </summary>
        [Theory]
        [InlineData(35, new double[] { 100, 120, 135 })]
        [InlineData(0, new double[] { 100, 130 })]
        [InlineData(35, new double[] { 100, 90, 125 })]
        [InlineData(70, new double[] { 100, 135, 170 })]
        public void ClimbCountsOnlyRisesOfMoreThanThirtyMeters(double expected, double[] altitudes)
        {
            var climb = new ClimbManager();

            Assert.Equal(expected, altitudes.Sum(altitude => climb.GetDeltaClimb(altitude)));
        }

        [Fact]
        public void PortableStorageAndLocalSettingsKeepAValueAcrossARestart()
        {
            // A key never saved loads as null.
            Assert.Null(PortableStorage<User>.LoadObject("nothingstored"));
            PortableStorage<int[]>.SaveObject("numbers", new[] { 1, 2 });
            Assert.Equal(new[] { 1, 2 }, PortableStorage<int[]>.LoadObject("numbers"));
            // Each saved object is written as a file named after its key under the home's
            // Documents/PortableSettings folder.
            Assert.True(File.Exists(Path.Combine(TestApp.Home, "Documents", "PortableSettings", "numbers.txt")));

            var shown = LocalSettings.Instance.OnboardingShown;
            LocalSettings.Instance.OnboardingShown = "3.6";
            LocalSettings.SaveLocalSettingsToLocalStorage();
            // As after a restart: the cached settings are gone and the next read goes to storage.
            typeof(LocalSettings).GetField("_localSettings", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            // With the cached instance cleared, this read comes from the saved file.
            Assert.Equal("3.6", LocalSettings.Instance.OnboardingShown);
            // The app's next start shows the introduction again unless it was shown for this version.
            LocalSettings.Instance.OnboardingShown = shown;
            // Saves the restored value so the stored settings match what they were before the
            // test.
            LocalSettings.SaveLocalSettingsToLocalStorage();
        }
    }
}
