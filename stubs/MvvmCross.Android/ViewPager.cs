// Stand-in for MvvmCross.Platforms.Android.Views.ViewPager (not served here): the pages of a view pager, each a
// fragment with the view model its request names. Own code, written from the callers (003's StartActivity and
// FitnessActivity).
using System;
using System.Collections.Generic;
using Android.Content;
using AndroidX.Fragment.App;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Views;
using MvvmCross.ViewModels;

namespace MvvmCross.Platforms.Android.Views.ViewPager
{
    public class MvxViewPagerFragmentInfo
    {
        public MvxViewPagerFragmentInfo(string title, string viewModelTag, Type fragmentType, MvxViewModelRequest request)
        {
            Title = title;
            Tag = viewModelTag;
            FragmentType = fragmentType;
            Request = request;
        }

        public string Title { get; }

        public string Tag { get; }

        public Type FragmentType { get; }

        public MvxViewModelRequest Request { get; }
    }

    /// <summary>
    /// Makes each page's fragment, which the base keeps once made, with the view model of its request loaded
    /// through navigation's lifecycle (or the instance the request holds).
    /// </summary>
    public class MvxCachingFragmentStatePagerAdapter : FragmentStatePagerAdapter
    {
        private readonly List<MvxViewPagerFragmentInfo> _fragments;

        public MvxCachingFragmentStatePagerAdapter(Context context, FragmentManager fragmentManager, List<MvxViewPagerFragmentInfo> fragments) : base(fragmentManager)
        {
            _fragments = fragments;
        }

        public override int Count => _fragments.Count;

        public override Fragment GetItem(int position)
        {
            var info = _fragments[position];
            var fragment = (Fragment)Activator.CreateInstance(info.FragmentType);
            ((IMvxAndroidView)fragment).ViewModel = info.Request.ViewModelInstance ?? MvxNavigationService.Load(info.Request.ViewModelType, viewModel => { });
            return fragment;
        }

        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return new Java.Lang.String(_fragments[position].Title);
        }
    }
}
