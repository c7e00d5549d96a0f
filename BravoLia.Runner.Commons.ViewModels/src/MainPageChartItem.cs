using System.Collections.Generic;
using System.Drawing;
using MvvmCross.Commands;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// One chart of the home page: a title, a colour and the bars (String1 label, Double1 value).
    /// Without premium the chart shows the grey sample and its button runs GoToPremiumCommand.
    /// </summary>
    public class MainPageChartItem
    {
        public string Name { get; set; }

        public Color Color { get; set; }

        public List<GenericItem> Data { get; set; }

        public bool IsPremium { get; set; }

        public MvxCommand GoToPremiumCommand { get; set; }
    }
}
