// Stand-in for Syncfusion.XForms.Buttons.SfChipsType (not served here): how a chip group selects. Own code.
namespace Syncfusion.XForms.Buttons
{
    public enum SfChipsType
    {
        Filter
    }
}
