/*
 * Running dashboard screen bound to a RunningDashboardViewModel. It shows two bar charts, one for
 * speed and one for heart rate samples, and a horizontal stacked bar of interval-training
 * segments, and it also holds three groups of panels of which one at a time is fully visible.
 * OnCreateView sets up the charts, fills them, and subscribes to the view model's
 * OnUpdateUIWithoutBindingSlow event so later updates refill them; OnDetach removes that
 * subscription. OnActivityCreated gathers the panels, makes the fragment their click listener and
 * restores the stored ShowPace and ShowPanel state. Taps, handled in OnClick and by the expand
 * button, vibrate the device and then switch between speed and pace or move to the next panel
 * group through fade animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using MvvmCross;
using MvvmCross.Platforms.Android.Presenters.Attributes;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.Platforms.Android.Presenters;

using MikePhil.Charting.Charts;
using MikePhil.Charting.Data;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.ViewModels.Utilities;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Register gives the fragment a fixed Java class name.
    /// </summary>
    [Register("bravolia.runner.android.fragments.RunningDashboardFragment")]
    public class RunningDashboardFragment : BaseFragment<RunningDashboardViewModel>, View.IOnClickListener
    {
        /// <summary>
        /// The pace and speed panels are never hidden; one is faded in and the other faded down to
        /// 0.05 alpha, depending on ViewModel.ShowPace.
        /// </summary>
        LinearLayout pacePanel;
        LinearLayout speedPanel;

        /// <summary>
        /// Three groups of panels indexed 0 to 2; ViewModel.ShowPanel selects the group shown at
        /// full opacity while the others stay dimmed.
        /// </summary>
        List<List<ViewGroup>> panels;

        private BarChart _chartSpeed;
        private BarChart _chartHeart;
        private HorizontalBarChart _chartIntervalTraining;

        protected override int FragmentId => Resource.Layout.RunningDashboardFragment;

        /// <summary>
        /// OnCreateView
        /// </summary>
        /// <param name="inflater"></param>
        /// <param name="container"></param>
        /// <param name="savedInstanceState"></param>
        /// <returns></returns>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // If no view model has been supplied by this point, a new one is created so the chart
            // fill and the event subscription below have one to use.
            if (ViewModel == null)
            {
                ViewModel = new RunningDashboardViewModel();
            }

            View view;

            view = base.OnCreateView(inflater, container, savedInstanceState);

            // Each chart has its description, legend, axes, grid lines and touch handling turned
            // off, so only the bars are drawn and taps are not taken by the chart.
            _chartSpeed = (BarChart)view.FindViewById(Resource.Id.chartSpeed);
            _chartSpeed.Description.Enabled = false;
            _chartSpeed.Legend.Enabled = false;
            _chartSpeed.XAxis.Enabled = false;
            _chartSpeed.AxisRight.Enabled = false;
            _chartSpeed.AxisLeft.Enabled = false;
            _chartSpeed.AxisLeft.SetDrawGridLines(false);
            _chartSpeed.SetTouchEnabled(false);
            _chartHeart = (BarChart)view.FindViewById(Resource.Id.chartHeart);
            _chartHeart.Description.Enabled = false;
            _chartHeart.Legend.Enabled = false;
            _chartHeart.XAxis.Enabled = false;
            _chartHeart.AxisRight.Enabled = false;
            _chartHeart.AxisLeft.Enabled = false;
            _chartHeart.AxisLeft.AxisMinimum = 50;
            _chartHeart.AxisLeft.SetDrawGridLines(false);
            _chartHeart.SetTouchEnabled(false);

            _chartIntervalTraining = (HorizontalBarChart)view.FindViewById(Resource.Id.chartIntervalTraining);
            _chartIntervalTraining.Description.Enabled = false;
            _chartIntervalTraining.Legend.Enabled = false;
            _chartIntervalTraining.XAxis.Enabled = false;
            _chartIntervalTraining.AxisRight.Enabled = false;
            _chartIntervalTraining.AxisLeft.Enabled = false;
            _chartIntervalTraining.AxisLeft.SetDrawGridLines(false);
            _chartIntervalTraining.SetTouchEnabled(false);
            // If there are no segments yet, this call leaves the interval chart unchanged.
            _populateChartIntervalTraining();

            // The expand button uses its Click event instead of the fragment's listener; each
            // press vibrates with 100 and moves to the next panel group.
            view.FindViewById<Button>(Resource.Id.buttonExpand).Click += (x, y) => { 
                Mvx.IoCProvider.Resolve<IDeviceVibrate>()?.Vibrate(100);
                _animationShowPanel();
            };

            // The charts are filled once with the current data, and the subscription then refills
            // them whenever the view model raises the event.
            ViewModel_OnUpdateUIWithoutBindingSlow();
            ViewModel.OnUpdateUIWithoutBindingSlow += ViewModel_OnUpdateUIWithoutBindingSlow;

            return view;
        }

        public override void OnDetach()
        {
            // Unsubscribing here stops the view model from calling back into this fragment after
            // it has left its activity.
            ViewModel.OnUpdateUIWithoutBindingSlow -= ViewModel_OnUpdateUIWithoutBindingSlow;

            base.OnDetach();
        }

        /// <summary>
        /// OnActivityCreated
        /// </summary>
        /// <param name="savedInstanceState"></param>
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);

            // The views are looked up through View, the root created in OnCreateView, which is
            // already in place when OnActivityCreated runs.
            pacePanel = View.FindViewById<LinearLayout>(Resource.Id.panelPace);
            speedPanel = View.FindViewById<LinearLayout>(Resource.Id.panelSpeed);

            // Group 0 holds the speed and heart charts, group 1 the distance and duration cells
            // and the interval chart, and group 2 the labels and two cells; these indexes are the
            // values that ShowPanel takes.
            panels = new List<List<ViewGroup>>();
            panels.Add(new List<ViewGroup>());
            panels[0].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.chartSpeedPanel));
            panels[0].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.chartHeartPanel));

            panels.Add(new List<ViewGroup>());
            panels[1].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.cellDistancePanel));
            panels[1].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.cellDurationPanel));
            panels[1].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.chartIntervalTrainingPanel));

            panels.Add(new List<ViewGroup>());
            panels[2].Add((ViewGroup)View.FindViewById<LinearLayout>(Resource.Id.panelLabels));
            panels[2].Add((ViewGroup)View.FindViewById<RelativeLayout>(Resource.Id.cell0Panel));
            panels[2].Add((ViewGroup)View.FindViewById<RelativeLayout>(Resource.Id.cell1Panel));

            pacePanel.SetOnClickListener(this);
            speedPanel.SetOnClickListener(this);
            foreach (List<ViewGroup> panel in panels)
            {
                foreach (ViewGroup control in panel)
                {
                    control.SetOnClickListener(this);
                }
            }

            // Passing the stored values as forced values re-applies the saved state without
            // toggling or advancing it; the forced panel call also dims every other group.
            _animationSpeedPace(ViewModel.ShowPace);
            _animationShowPanel(ViewModel.ShowPanel);
        }

        /// <summary>
        /// _animationSpeedPace
        /// </summary>
        /// <param name="forcePace"></param>
        private void _animationSpeedPace(bool? forcePace = null)
        {

            // A null argument flips ShowPace; a given value is stored as it is. The new value is
            // written to the view model before the animations pick which panel fades in.
            if (forcePace != null) ViewModel.ShowPace = forcePace.Value;
            else ViewModel.ShowPace = !ViewModel.ShowPace;

            // Each fade runs for 1000 ms; FillAfter keeps the final alpha once the animation ends,
            // so the dimmed panel stays at 0.05 opacity instead of returning to full.
            var animationFadeIn = new global::Android.Views.Animations.AlphaAnimation(0.05f, 1f);
            animationFadeIn.Duration = 1000;
            animationFadeIn.FillAfter = true;

            var animationFadeOut = new global::Android.Views.Animations.AlphaAnimation(1f, 0.05f);
            animationFadeOut.Duration = 1000;
            animationFadeOut.FillAfter = true;

            if (ViewModel.ShowPace)
            {
                speedPanel.StartAnimation(animationFadeOut);
                pacePanel.StartAnimation(animationFadeIn);
            }
            else
            {
                speedPanel.StartAnimation(animationFadeIn);
                pacePanel.StartAnimation(animationFadeOut);
            }

        }

        /// <summary>
        /// _animationShowPanel
        /// </summary>
        /// <param name="force"></param>
        private void _animationShowPanel(int? force = null)
        {
            // The index in effect before this call is kept, so that group can be faded out once
            // the new one is chosen.
            int showPanel = ViewModel.ShowPanel;
            if (force != null)
            {
                ViewModel.ShowPanel = force.Value;
            }
            else
            {
                // Without a forced value the index advances by one, and by one more when
                // Cell_Heart_Body is "-". With a heart reading the order is 0, 1, 2, 0; with "-"
                // it is 0 to 2, and 2 to 4, which resets to 0, so group 1 is never reached.
                ViewModel.ShowPanel++;
                if (ViewModel.Cell_Heart_Body == "-")
                    ViewModel.ShowPanel++; //salto panel principale per heart rate
            }

            // Any index above 2, from advancing or from a forced value, goes back to group 0
            // rather than wrapping by remainder.
            if (ViewModel.ShowPanel > 2)
                ViewModel.ShowPanel = 0;

            //show
            var animationFadeIn = new global::Android.Views.Animations.AlphaAnimation(0.05f, 1f);
            animationFadeIn.Duration = 1000;
            animationFadeIn.FillAfter = true;

            //hide
            var animationFadeOut = new global::Android.Views.Animations.AlphaAnimation(1f, 0.05f);
            animationFadeOut.Duration = 1000;
            animationFadeOut.FillAfter = true;

            // The chosen group fades in from 0.05 to full opacity over 1000 ms.
            foreach (ViewGroup x in this.panels[ViewModel.ShowPanel])
            {
                x.StartAnimation(animationFadeIn);
            }

            // A forced call dims all other groups because the prior state may not match the
            // screen, as on the restore in OnActivityCreated; a normal advance fades out only the
            // group shown before.
            if (force != null) //devo nascondere tutti gli altri
            {
                for (int i = 0; i < panels.Count(); i++)
                {
                    if (i != ViewModel.ShowPanel)
                    {
                        foreach (ViewGroup x in this.panels[i])
                        {
                            x.StartAnimation(animationFadeOut);
                        }
                    }
                }
            }
            else
            {
                foreach (ViewGroup x in this.panels[showPanel])
                {
                    x.StartAnimation(animationFadeOut);
                }
            }
        }

        /// <summary>
        /// ViewModel_OnUpdateUIWithoutBindingSlow
        /// </summary>
        private void ViewModel_OnUpdateUIWithoutBindingSlow()
        {
            _populateChartSpeed();
            _populateChartHeart();
            _populateChartIntervalTraining();
        }

        private void _populateChartIntervalTraining()
        {
            // Each workout segment becomes one stack value of a single bar, so the horizontal
            // chart draws one bar split into parts sized by NormalizedTotal.
            List<WorkoutSegmentViewModel> alldata = ViewModel.Interval_AllData;
            int currentSegment = ViewModel.Interval_CurrentSegment;

            int chartIntervalTraining_AllDataCount = alldata.Count;

            // With an empty list nothing is rebuilt or redrawn, and the chart keeps whatever it
            // showed before.
            if (chartIntervalTraining_AllDataCount > 0)
            {
                float[] datatmp = new float[chartIntervalTraining_AllDataCount];
                int[] datatmpColors = new int[chartIntervalTraining_AllDataCount];

                for (int i = 0; i < chartIntervalTraining_AllDataCount; i++)
                {
                    datatmp[i] = alldata[i].NormalizedTotal;

                    // Segments before the current one take their transparent colour, and the
                    // current and later segments their full colour; with currentSegment 2,
                    // segments 0 and 1 are drawn faded.
                    if (i < currentSegment) datatmpColors[i] = alldata[i].ColorType_Trasparent.ToArgb();
                    else datatmpColors[i] = alldata[i].ColorType.ToArgb();
                }

                var bardata = new List<BarEntry>();
                // All stack values go into one entry at x 0.
                bardata.Add(new BarEntry(0, datatmp));

                // Once the chart has a data set, it is reused: its entries are replaced and its
                // colours overwritten by index, and both the data and the chart are told of the
                // change so the bounds are recalculated.
                if (_chartIntervalTraining.Data != null && _chartIntervalTraining.Data.DataSetCount > 0)
                {
                    BarDataSet set1 = (BarDataSet)_chartIntervalTraining.Data.GetDataSetByIndex(0);
                    set1.Values = bardata;

                    for (int i = 0; i < datatmpColors.Count(); i++)
                    {
                        set1.Colors[i] = Java.Lang.Integer.ValueOf(datatmpColors[i]);
                    }

                    _chartIntervalTraining.Data.NotifyDataChanged();
                    _chartIntervalTraining.NotifyDataSetChanged();
                }
                else
                {

                    // The first time, a data set is built with these colours and without value
                    // labels.
                    BarDataSet dataSet = new BarDataSet(bardata, "");
                    dataSet.SetColors(datatmpColors);
                    dataSet.SetDrawValues(false);

                    var dataSets = new List<MikePhil.Charting.Interfaces.Datasets.IBarDataSet>();
                    dataSets.Add(dataSet);

                    BarData data = new BarData(dataSets);

                    // A bar width of 1 lets the single stacked bar fill its x slot.
                    data.BarWidth = 1f;
                    _chartIntervalTraining.Data = data;
                }


                // The redraw is posted with RunOnUiThread, so it reaches the UI thread whichever
                // thread raised the update.
                this.Activity.RunOnUiThread(() =>
                {
                    _chartIntervalTraining.Invalidate();
                });

            }
        }

        /// <summary>
        /// _populateChartSpeed
        /// </summary>
        private void _populateChartSpeed()
        {
            // Samples are placed at x positions 0, 1, 2 and so on, in the order SpeedData yields
            // them.
            int i = 0;
            var chartBarEntries = new List<BarEntry>();
            foreach (var value in ViewModel.SpeedData) 
            {
                chartBarEntries.Add(new BarEntry(i, value));
                i++;
            }

            BarDataSet dataSet;

            // Once the chart has a data set, only its entries are replaced and the chart notified;
            // otherwise a red data set without value labels is created.
            if (_chartSpeed.Data != null && _chartSpeed.Data.DataSetCount > 0)
            {
                dataSet = (BarDataSet)_chartSpeed.Data.GetDataSetByIndex(0);
                dataSet.Values = chartBarEntries;
                _chartSpeed.Data.NotifyDataChanged();
                _chartSpeed.NotifyDataSetChanged();
            }
            else
            {
                dataSet = new BarDataSet(chartBarEntries, "");
                dataSet.Color = global::Android.Graphics.Color.Red;
                dataSet.SetDrawValues(false);
                
                var dataSets = new List<MikePhil.Charting.Interfaces.Datasets.IBarDataSet>();
                dataSets.Add(dataSet);

                BarData data = new BarData(dataSets);

                data.BarWidth = 0.9f;
                _chartSpeed.Data = data;
            }

            this.Activity.RunOnUiThread(() =>
            {
                _chartSpeed.AxisLeft.AxisMinimum = 0;
                // The axis runs from 0 to at least 10: a SpeedDataMax of 7 gives a top of 10, and
                // 14 gives 14, so low speeds do not fill the whole height.
                _chartSpeed.AxisLeft.AxisMaximum = (ViewModel.SpeedDataMax < 10 ? 10 : ViewModel.SpeedDataMax);
                _chartSpeed.Invalidate();
            });
        }

        /// <summary>
        /// _populateChartHeart
        /// </summary>
        private void _populateChartHeart()
        {
            int i = 0;
            var chartBarEntries = new List<BarEntry>();
            // Heart rate samples are placed at x positions 0, 1, 2 and so on, in the order
            // HeartRateData yields them.
            foreach (var value in ViewModel.HeartRateData)
            {
                chartBarEntries.Add(new BarEntry(i, value));
                i++;
            }

            BarDataSet dataSet;

            // The existing data set is reused when there is one, as in _populateChartSpeed;
            // otherwise a green data set without value labels is created.
            if (_chartHeart.Data != null && _chartHeart.Data.DataSetCount > 0)
            {
                dataSet = (BarDataSet)_chartHeart.Data.GetDataSetByIndex(0);
                dataSet.Values = chartBarEntries;
                _chartHeart.Data.NotifyDataChanged();
                _chartHeart.NotifyDataSetChanged();
            }
            else
            {
                dataSet = new BarDataSet(chartBarEntries, "");
                dataSet.Color = new global::Android.Graphics.Color(59, 128, 114);
                dataSet.SetDrawValues(false);

                var dataSets = new List<MikePhil.Charting.Interfaces.Datasets.IBarDataSet>();
                dataSets.Add(dataSet);

                BarData data = new BarData(dataSets);

                data.BarWidth = 0.9f;
                _chartHeart.Data = data;
            }

            this.Activity.RunOnUiThread(() =>
            {
                // This sets the axis minimum to 0 and the maximum to at least 100: a
                // HeartRateDataMax of 85 gives 100, and 160 gives 160.
                _chartHeart.AxisLeft.AxisMinimum = 0;
                _chartHeart.AxisLeft.AxisMaximum = (ViewModel.HeartRateDataMax < 100 ? 100 : ViewModel.HeartRateDataMax);
                _chartHeart.Invalidate();
            });
        }

        /// <summary>
        /// OnClick
        /// </summary>
        /// <param name="v"></param>
        public void OnClick(View v)
        {
            // A tap on either the speed or the pace panel vibrates and flips between speed and
            // pace.
            if (v.Id == Resource.Id.panelSpeed || v.Id == Resource.Id.panelPace)
            {
                Mvx.IoCProvider.Resolve<IDeviceVibrate>()?.Vibrate(100);
                _animationSpeedPace();
            }

            // Only the first view of each group (chartSpeedPanel, cellDistancePanel, panelLabels)
            // advances the panel; the other group members have this listener too but match neither
            // branch, so taps on them do nothing here.
            if (v.Id == Resource.Id.chartSpeedPanel || v.Id == Resource.Id.cellDistancePanel || v.Id == Resource.Id.panelLabels
                || v.Id == Resource.Id.buttonExpand)
            {
                Mvx.IoCProvider.Resolve<IDeviceVibrate>()?.Vibrate(100);
                _animationShowPanel();
            }

        }
    }
}
