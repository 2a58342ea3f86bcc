/*
 * Singularizes and pluralizes words with one English PluralizationService. It is created once for
 * the 'en' culture in the static constructor and shared by both methods.
 */
using System.Data.Entity.Design.PluralizationServices;
using System.Globalization;

namespace Soltenor.Utilities.Texts
{
	public static class PluralizerUtility
	{
		private static readonly PluralizationService PluralizationService;

		static PluralizerUtility()
		{
			PluralizationService = PluralizationService.CreateService(CultureInfo.GetCultureInfo("en"));
		}

		public static string Singularize(string word)
		{
			return PluralizationService.Singularize(word);
		}

		public static string Pluralize(string word)
		{
			return PluralizationService.Pluralize(word);
		}
	}
}
