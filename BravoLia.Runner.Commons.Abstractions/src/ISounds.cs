/*
 * Contract with a single method that plays one fixed sound.
 */
namespace BravoLia.Runner.Commons.Abstractions
{
    public interface ISounds
    {
        void PlayTriangle();
    }
}
