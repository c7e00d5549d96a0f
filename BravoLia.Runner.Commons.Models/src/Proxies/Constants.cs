/*
 * Shared string constants: validation regexes, social login provider names, query string keys and
 * a placeholder display value.
 */
namespace BravoLia.Runner.Commons.Models.Proxies
{
	public static class Constants
	{
		/// <summary>
		/// Requires at least six characters, including one digit or non-word character.
		/// </summary>
		public const string MatchPasswordPattern = @"^.*(?=.{6,})(?=.*[\d\W]).*$";
		public const string MatchEmailPattern = @"\b[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,4}\b";
		public const string Facebook = "Facebook";
		public const string Strava = "Strava";
		public const string Twitter = "Twitter";
		public const string Sensoria = "Sensoria";
		public const string Smashrun = "Smashrun";
		public const string AssociationUserQueryString = "association_user";
		public const string DefaultDisplayValue = "-";
		public const string ModifyUserInfoQueryString = "modifyuserinfo";
	}
}
