/*
 * Offers a fixed set of numbered music apps and opens the one the user picks. The constructor
 * fills two parallel lists that share the ids 1 to 8. The first holds display names, which
 * EnumeratePlayers returns. The second holds Android package names, which StartPlayer looks up by
 * id. StartPlayer launches the installed app through the package manager of the current top
 * activity, which is resolved from MvvmCross on every use, or else opens the store page for that
 * package.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Net;
using Java.Lang;
using BravoLia.Runner.Commons.Abstractions;
using MvvmCross;
using MvvmCross.Platforms.Android;

namespace BravoLia.Runner.Android.Specific
{
    public class AndroidMusicPlayer : IMusicPlayer
    {
        /// <summary>
        /// Pairs of id and display name. The ids must match those in _applications, because callers
        /// pass these ids back to StartPlayer.
        /// </summary>
        private readonly List<Tuple<int, string>> _players;
        private readonly List<Tuple<int, string>> _applications;

        public AndroidMusicPlayer()
        {
            //1,2,3,4,5,6,7,8
            //Google Play, Spotify, Deezer, Audible, BeyondPod, iHeartRadio, Amazon Music, TuneIn
            _players = new List<Tuple<int, string>>();
            _players.Add(new Tuple<int, string>(1, "Google Play"));
            _players.Add(new Tuple<int, string>(2, "Spotify"));
            _players.Add(new Tuple<int, string>(3, "Deezer"));
            _players.Add(new Tuple<int, string>(4, "Audible"));
            _players.Add(new Tuple<int, string>(5, "BeyondPod"));
            _players.Add(new Tuple<int, string>(6, "iHeartRadio"));
            _players.Add(new Tuple<int, string>(7, "Amazon Music"));
            _players.Add(new Tuple<int, string>(8, "TuneIn"));

            _applications = new List<Tuple<int, string>>();
            _applications.Add(new Tuple<int, string>(1, "com.google.android.music"));
            _applications.Add(new Tuple<int, string>(2, "com.spotify.music"));
            _applications.Add(new Tuple<int, string>(3, "deezer.android.app"));
            _applications.Add(new Tuple<int, string>(4, "com.audible.application"));
            _applications.Add(new Tuple<int, string>(5, "mobi.beyondpod"));
            _applications.Add(new Tuple<int, string>(6, "com.thisisglobal.player.heart"));
            _applications.Add(new Tuple<int, string>(7, "com.amazon.mp3"));
            _applications.Add(new Tuple<int, string>(8, "tunein.player"));
        }

        #region IMusicPlayer
        /// <summary>
        /// Returns the internal list itself, so any change a caller makes to it is seen by this
        /// instance.
        /// </summary>
        public List<Tuple<int, string>> EnumeratePlayers()
        {
            return _players;
        }

        public bool StartPlayer(int player)
        {
            // An unknown id gives null here, and the method then returns false. If an id were
            // listed twice, the first entry would win.
            Tuple<int, string> candidate = _applications.Where(a => a.Item1 == player).FirstOrDefault();

            if (candidate != null)
            {
                var playerName = candidate.Item2;

                var LaunchIntent = getCurrentActivity().PackageManager.GetLaunchIntentForPackage(playerName);
                if (LaunchIntent != null)
                {
                    // NewTask lets the other app start in a task of its own.
                    LaunchIntent.AddFlags(ActivityFlags.NewTask);
                    getCurrentActivity().StartActivity(LaunchIntent);
                }
                else
                {
                    getCurrentActivity().StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("market://details?id=" + playerName)));
                }

                // True means only that a known id was found, not that the app actually started.
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Can return null when MvvmCross has no top activity. StartPlayer uses the result
        /// directly, so it needs an activity in the foreground.
        /// </summary>
        private global::Android.App.Activity getCurrentActivity()
        {
            var mvxCurrentTopActivity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>();
            return mvxCurrentTopActivity?.Activity;
        }

    }
}
