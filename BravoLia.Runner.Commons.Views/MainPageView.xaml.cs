/*
 * Links page visuals to scrolling. Each scroll event maps the vertical offset through clamped
 * linear remapping into opacities, the buttons area's height, margin, background alpha and column
 * width, then asks the calorie chart and each histogram child to animate once visible.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class MainPageView : ContentPage
  {
    public MainPageView()
    {
      InitializeComponent();
    }

    private void ScrollView_Scrolled(object sender, ScrolledEventArgs e)
    {
      // Sample
      const int opacityFullA = 50;
      const int opacityFullB = 100;
      // Fades from 1 at offset 50 to 0 at offset 100; ScrollY 75 gives 0.5.
      var sampleOpacity = reMapSample(e.ScrollY, opacityFullA, opacityFullB, 1, 0);
      sampleLabel.Opacity = sampleOpacity;

      buttonsArea.HeightRequest = reMapSample(e.ScrollY, 0, 300, 130, 50);
      buttonsArea.BackgroundColor = new Color(1, 1, 1, reMapSample(e.ScrollY, 100, 300, 0, 1));
      buttonsArea.Margin = new Thickness(0, reMapSample(e.ScrollY, 0, 300, 200, 0), 0, 0);
      buttonsArea.ColumnDefinitions[1].Width = new GridLength(reMapSample(e.ScrollY, 100, 300, 1, 300), GridUnitType.Star);

      labelFastStart.Opacity = labelStart.Opacity = reMapSample(e.ScrollY, 0, 50, 1, 0);
      imageFastStartActivity.Opacity = reMapSample(e.ScrollY, 0, 50, 1, 0);

      chartCalories.AnimateIfVisible(e.ScrollY);

      // Only children that are HorizontalHistogramControl animate; others are skipped.
      foreach (var graphic in listCharts.Children)
      {
        if (graphic is Controls.HorizontalHistogramControl graphicHorizontal)
        {
          graphicHorizontal.AnimateIfVisible(e.ScrollY);
        }
      }
    }

    public static double reMapSample(double oldValue, double oldMin, double oldMax, double newMin, double newMax, bool LimitToMinMax = true)
    {
      // Straight linear interpolation; equal oldMin and oldMax make a non-finite result.
      var newValue = ((oldValue - oldMin) / (oldMax - oldMin)) * (newMax - newMin) + newMin;
      if (LimitToMinMax)
      {
        if (newMin < newMax)
        {
          if (newValue < newMin)
          {
            newValue = newMin;
          }

          if (newValue > newMax)
          {
            newValue = newMax;
          }
        }
        else
        {
          // For a descending output range newMin is the upper bound. ScrollY 400 with
          // (0,300,130,50) computes about 23.3 and is clamped up to 50.
          if (newValue > newMin)
          {
            newValue = newMin;
          }

          if (newValue < newMax)
          {
            newValue = newMax;
          }
        }
      }

      return newValue;
    }
  }
}
