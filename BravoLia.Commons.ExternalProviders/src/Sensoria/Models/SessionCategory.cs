/*
 * Session categories with explicit values 1 and 2, so default(SessionCategory) is 0 and matches no
 * named member.
 */
namespace BravoLia.Commons.ExternalProviders.Sensoria.Models
{
    public enum SessionCategory
    {
        Personal = 1,
        ResearchAndDevelopment = 2
    }
}
