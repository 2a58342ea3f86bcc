/*
 * Keeps a most-recent-first list of profile paths, loaded when the single instance is built from a
 * "recent.vlist" file under the application data folder read from the registry.
 * UpdateRecentProfile moves a profile to the front, trims the list to five, rewrites the file when
 * that folder is known, then raises RecentProfileUpdated. GetRecentProfiles returns the live list,
 * not a copy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Soltenor.Plugin.Services;

namespace Soltenor.Plugin.Services
{
	public class ProfilePluginService : IProfilePluginService
	{
		private const int LimitProfilesInHistory = 5;
		private readonly List<string> _recentProfiles = new List<string>(LimitProfilesInHistory);

		private readonly IRegistryPluginService _registryPluginService;

		private static IProfilePluginService _instance;

		public static IProfilePluginService Instance => _instance ?? (_instance = new ProfilePluginService());

		/// <summary>
		/// Starts with an empty handler, so the Invoke in UpdateRecentProfile needs no null check.
		/// </summary>
		public event EventHandler RecentProfileUpdated = (s, e) => { };

		private ProfilePluginService()
		{
			_registryPluginService = RegistryPluginService.Instance;
			var pathForRecentProfiles = GetRecentSoltenorProfilesPath();
			if (pathForRecentProfiles != null && File.Exists(pathForRecentProfiles))
			{
				_recentProfiles = File.ReadAllLines(pathForRecentProfiles).ToList();
			}
		}

		public IEnumerable<string> GetRecentProfiles()
		{
			return _recentProfiles;
		}

		public void UpdateRecentProfile(string profile)
		{
			if (_recentProfiles.Contains(profile))
			{
				_recentProfiles.Remove(profile);
			}

			_recentProfiles.Insert(0, profile);

			// Example: inserting F into [A,B,C,D,E] gives six entries, and RemoveRange drops E.
			if (_recentProfiles.Count > LimitProfilesInHistory)
			{
				_recentProfiles.RemoveRange(LimitProfilesInHistory, _recentProfiles.Count - LimitProfilesInHistory);
			}

			var pathForRecentProfiles = GetRecentSoltenorProfilesPath();
			if (pathForRecentProfiles != null)
			{
				File.WriteAllLines(pathForRecentProfiles, _recentProfiles);
			}
			RecentProfileUpdated.Invoke(this, EventArgs.Empty);
		}

		private string GetRecentSoltenorProfilesPath()
		{
			var soltenorApplicationData = _registryPluginService.GetSoltenorApplicationDataPath();
			if (string.IsNullOrEmpty(soltenorApplicationData))
			{
				// A null path makes callers skip both reading and saving the file.
				return null;
			}

			return Path.Combine(soltenorApplicationData, "Profiles", "recent.vlist");
		}
	}
}
