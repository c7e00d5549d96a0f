namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// One page of the introduction. A page without a description is the page of the privacy
    /// policy and terms, which the view shows in place of the title and description.
    /// </summary>
    public class OnBoardingPageItem
    {
        public string Title { get; set; }

        public string Description { get; set; }
    }
}
