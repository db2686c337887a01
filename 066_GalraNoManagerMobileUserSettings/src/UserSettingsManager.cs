namespace GalraNo.Manager.Mobile.UserSettings
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.ServiceModel;

	using GalraNo.Contract.Mobile;
	using GalraNo.Contract.Mobile.UserSettings;
	using GalraNo.Contract.OrganizationalUnits;
	using GalraNo.Contract.Providers;
	using GalraNo.Contract.TimeZones;
	using GalraNo.iFX.Cache;
	using static GalraNo.iFX.Cache.ListCache;
	using GalraNo.iFX.Server.Core;

	using Core.Logging;
	using TimeZone = GalraNo.Contract.TimeZones.TimeZone;
	using Enterprise = GalraNo.Contract.OrganizationalUnits.Enterprise;
	using Practice = GalraNo.Contract.OrganizationalUnits.Practice;
	using Location = GalraNo.Contract.OrganizationalUnits.Location;
	using Provider = GalraNo.Contract.Providers.Provider;

	/// <summary>
	/// The user settings manager.
	/// </summary>
	[IntranetServiceBehavior]
	public class UserSettingsManager : ServiceBase, IUserSettingsManager
	{
		[OperationBehavior(TransactionScopeRequired = false)]
		public override void Dispose()
		{
			// Dispose can run more than once, so the base class is disposed only on the first
			// call.
			if (!Disposed)
			{
				base.Dispose();
			}
		}

		/// <summary>
		/// Gets the un-hydrated user settings for app.
		/// </summary>
		/// <returns>user settings</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public UserSettings Get()
		{
			UserSettings settings = new UserSettings();
			settings.EnterpriseId = this.Session.User.EnterpriseId;
			// SingleOrDefault leaves the name null when no enterprise matches, and throws when two
			// entries share the id. The same holds for the practice, location and time zone
			// lookups below.
			settings.EnterpriseName = Lists.Enterprises
				.Where(e => e.EnterpriseId == settings.EnterpriseId)
				.Select(e => e.EnterpriseName).SingleOrDefault();

			settings.PracticeId = this.Session.User.PracticeId;
			settings.PracticeName = Lists.Practices
				.Where(p => p.PracticeId == settings.PracticeId)
				.Select(p => p.PracticeName).SingleOrDefault();

			settings.LocationId = this.Session.GetContext<MobileContext>().LocationId;
			// Guid.Empty means no location has been chosen, so the name is left unset rather than
			// looked up.
			if (settings.LocationId != Guid.Empty)
			{
				settings.LocationName = Lists.Locations
					.Where(l => l.LocationId == settings.LocationId)
					.Select(l => l.LocationName).SingleOrDefault();
			}

			settings.ProviderId = this.Session.GetContext<MobileContext>().ProviderId;
			if (settings.ProviderId != Guid.Empty)
			{
				// A provider id that is set but no longer in the list is cleared below, so the app
				// never gets an id without a name.
				var provider = Lists.Providers
					.Where(p => p.ProviderId == settings.ProviderId).SingleOrDefault();
				if (provider != null)
				{
					// Only the ends are trimmed. For example, "Doe" + ", " + "Ann" + " " + "" + "
					// " + "" gives "Doe, Ann  ", which becomes "Doe, Ann". With a middle name
					// missing but a degree present, a double space stays inside: "Doe, Ann  MD".
					settings.ProviderName = (provider.LastName + ", " + provider.FirstName + " " + provider.MiddleName + " " + provider.Degree).Trim();
				}
				else
				{
					settings.ProviderId = Guid.Empty;
					settings.ProviderName = string.Empty;
				}
			}

			settings.TimeZoneName = this.Session.TimeZone;
			// Spaces become underscores to match the zone names in the cross-reference. For
			// example, "America/New York" becomes "America/New_York". The Windows zone is null
			// when nothing matches.
			settings.WindowsTimeZone = Lists.TimezoneXrefs
				.Where(tzx => tzx.ZoneName == settings.TimeZoneName.Replace(' ', '_'))
				.Select(tzx => tzx.WindowsZoneName).SingleOrDefault();

			return settings;
		}
		
		/// <summary>
		/// Gets the countries based on the user's preference.
		/// </summary>
		/// <returns>The countries.</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<Country> GetCountries()
		{
			// Rows are sorted by display name but not made distinct, so one country can appear
			// once per matching zone row.
			var foo = Lists.TimeZoneLocations
				.Join(
					Lists.TimezoneXrefs,
					tlz => tlz.ZoneName,
					tzx => tzx.ZoneName,
					(tlz, tzx) => new { tlz, tzx })
				.Join(
					Lists.CountryCodes,
					e => e.tlz.CountryCode,
					cc => cc.Code,
					(e, cc) => new { e, cc })
				.OrderBy(e => e.cc.DisplayName)
				.Select(e => new Country()
				{
					CountryName = e.cc.DisplayName,
					CountryCode = e.cc.Code
				}).ToArray();

			return foo;
		}
		
		/// <summary>
		/// Gets the time zones for the specified country.
		/// </summary>
		/// <param name="countryCode">The country code.</param>
		/// <returns>The time zones.</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<TimeZone> GetTimeZones(string countryCode)
		{
			// Only zones whose country code equals the argument exactly are kept, ordered by
			// Windows zone name. An unknown code gives an empty array.
			var foo = Lists.TimeZoneLocations
				.Join(
					Lists.TimezoneXrefs,
					tlz => tlz.ZoneName,
					tzx => tzx.ZoneName,
					(tlz, tzx) => new { tlz, tzx })
				.Where(e => e.tlz.CountryCode == countryCode)
				.OrderBy(e => e.tzx.WindowsZoneName)
				.Select(e => new TimeZone()
				{
					ZoneName = e.tlz.ZoneName,
					CountryCode = countryCode,
					WindowsZoneName = e.tzx.WindowsZoneName
				}).ToArray();

			return foo;
		}

		/// <summary>
		/// Gets the enterprises available based on the current logged in user.
		/// </summary>
		/// <returns>enterprise info collection</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<Enterprise> GetEnterprises()
		{
			// A row is produced for each group the user belongs to, so one enterprise can appear
			// several times before Distinct.
			var cals = from ugx in Lists.UserGroupXrefs
					   join sg in Lists.SecurityGroups on ugx.GroupId equals sg.GroupId
					   join e in Lists.Enterprises on sg.EnterpriseId equals e.EnterpriseId
					   where ugx.UserId == this.Session.User.UserId && e.DeleteIndicator != 'Y'
					   orderby e.EnterpriseName
					   select new Enterprise
					   {
						   EnterpriseId = e.EnterpriseId,
						   Name = e.EnterpriseName
					   };

			// Distinct keeps the first of each id, so the order by name survives. Equality uses
			// the id only.
			var ent = cals.Distinct(new EnterpriseComparer());
			// Count runs the query here, and the caller runs it again when it enumerates the
			// result.
			Logger.Trace(string.Format(@"Enterprise count {0}", ent.Count()));
			return ent;
		}

		/// <summary>
		/// Gets the practices based on the current users enterprise context.
		/// </summary>
		/// <param name="enterpriseId">The selected enterpriseId</param>
		/// <returns>the practice collection based on context.</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<Practice> GetPractices(string enterpriseId)
		{
			// Only practices reached through the user's own security groups and under the given
			// enterprise are listed. Duplicates from several groups are removed by id below.
			var pal = from ugx in Lists.UserGroupXrefs
					  join sg in Lists.SecurityGroups on ugx.GroupId equals sg.GroupId
					  join p in Lists.Practices on sg.PracticeId equals p.PracticeId
					  where ugx.UserId == this.Session.User.UserId && p.EnterpriseId == enterpriseId && p.DeleteIndicator != 'Y'
					  orderby p.PracticeName
					  select new Practice()
					  {
						  // The enterprise id is copied from the argument, not read from the
						  // practice row.
						  EnterpriseId = enterpriseId,
						  PracticeId = p.PracticeId,
						  Name = p.PracticeName
					  };

			return pal.Distinct(new PracticeComparer());
		}

		/// <summary>
		/// The get locations.
		/// </summary>
		/// <param name="practiceId">the selected practice id</param>
		/// <returns>the locations collection</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<Location> GetLocations(string practiceId)
		{
			IEnumerable<Location> locationList = null;
			// When this preference is unset it counts as true, so the practice-to-location
			// cross-reference is used.
			var hasPracticeLocationXref = PreferenceHelper.GetUniversalPreference(true, UniversalPreferenceKey.UsePracticeLocationXrefForSessionBuilding);
			if (hasPracticeLocationXref)
			{
				// Only locations linked to the given practice and not deleted are returned,
				// ordered by name.
				locationList =
				   Lists.PracticeLocationXrefs.Join(Lists.Locations, plx => plx.LocationId, l => l.LocationId, (plx, l) => new { plx, l })
					   .Where(e => e.plx.PracticeId == practiceId && !e.l.DeleteIndicator).OrderBy(e => e.l.LocationName)
					   .Select(e => new Location { LocationId = e.l.LocationId, Name = e.l.LocationName })
					   .ToArray();
			}
			else
			{
				// Without the cross-reference, every location that is not deleted is returned and
				// practiceId is ignored.
				locationList = Lists.Locations.Where(l => !l.DeleteIndicator).OrderBy(l => l.LocationName)
				   .Select(l => new Location { LocationId = l.LocationId, Name = l.LocationName }).ToArray();
			}

			return locationList;
		}

		/// <summary>
		/// Gets the provider collection based on enterprise, practice and location
		/// </summary>
		/// <param name="enterpriseId">the selected enterprise id</param>
		/// <param name="practiceId">the selected practice id</param>
		/// <param name="locationId">the selected location id</param>
		/// <returns>providers</returns>
		[OperationBehavior(TransactionScopeRequired = false)]
		public IEnumerable<Provider> GetProviders(string enterpriseId, string practiceId, Guid locationId)
		{
			// When this preference is unset for the user it counts as false, so providers are not
			// filtered by location.
			var preference = PreferenceHelper.GetUserPreference<bool>(false, "Use Provider Location XRef", this.Session.User.UserId);

			IEnumerable<Provider> returnProviderList = null;
			if (preference)
			{
				returnProviderList = GetProvidersUsingLocationXref(enterpriseId, practiceId, locationId);
			}
			else
			{
				returnProviderList = GetProviders(enterpriseId, practiceId);
			}

			return returnProviderList;
		}

		/// <summary>
		/// Gets the provider collection for the selected enterprise and practice. 
		/// </summary>
		/// <param name="enterpriseId">the selected enterpriseid</param>
		/// <param name="practiceId">the selected practice id.</param>
		/// <returns>provider collection.</returns>
		private IEnumerable<Provider> GetProviders(string enterpriseId, string practiceId)
		{
			var providers =
				Lists.ProviderPractices
					.Join(Lists.Providers, ppm => ppm.ProviderId, p => p.ProviderId, (ppm, p) => new { ppm, p })
					.Where(e => e.ppm.EnterpriseId == enterpriseId && e.ppm.PracticeId == practiceId && e.ppm.AttendingIndicator && !e.ppm.DeleteIndicator && !e.p.DeleteInd)
					.OrderBy(e => e.p.LastName).ThenBy(e => e.p.FirstName).ThenBy(e => e.p.MiddleName).ThenBy(e => e.p.Degree)
					.Select(e => new Provider() { FirstName = e.p.FirstName, LastName = e.p.LastName, MiddleName = e.p.MiddleName, Degree = e.p.Degree, Description = e.p.Description, ProviderId = e.p.ProviderId });

			// ToArray runs the query now, so the caller gets a fixed snapshot of the list.
			return providers.ToArray();
		}

		/// <summary>
		/// Gets the provider collection for the selected enterprise, practice and location.
		/// </summary>
		/// <param name="enterpriseId">the selected enterprise id.</param>
		/// <param name="practiceId">The selected practice id.</param>
		/// <param name="locationId">The selected location id.</param>
		/// <returns>providers collection</returns>
		private IEnumerable<Provider> GetProvidersUsingLocationXref(string enterpriseId, string practiceId, Guid locationId)
		{
			var providers =
				Lists.ProviderPractices
					.Join(Lists.Providers, ppm => ppm.ProviderId, p => p.ProviderId, (ppm, p) => new { ppm, p })
					.Join(Lists.ProviderLocationXrefs, e => e.p.ProviderId, plx => plx.ProviderId, (e, plx) => new { e, plx })
					.Where(e => e.e.ppm.EnterpriseId == enterpriseId && e.e.ppm.PracticeId == practiceId && e.e.ppm.AttendingIndicator && !e.e.ppm.DeleteIndicator && !e.e.p.DeleteInd && e.plx.LocationId == locationId)
					.OrderBy(e => e.e.p.LastName).ThenBy(e => e.e.p.FirstName).ThenBy(e => e.e.p.MiddleName).ThenBy(e => e.e.p.Degree)
					.Select(e => new Provider() { FirstName = e.e.p.FirstName, LastName = e.e.p.LastName, MiddleName = e.e.p.MiddleName, Degree = e.e.p.Degree, Description = e.e.p.Description, ProviderId = e.e.p.ProviderId });

			return providers.ToArray();
		}
		
		/// <summary>
		/// The enterprise comparer.
		/// </summary>
		private class EnterpriseComparer : IEqualityComparer<Enterprise>
		{
			/// <summary>
			/// Determines if the models are equal.
			/// </summary>
			/// <param name="x">source</param>
			/// <param name="y">target</param>
			/// <returns>True if they are equal</returns>
			public bool Equals(Enterprise x, Enterprise y)
			{
				// Two enterprises are equal when their ids match, whatever their names.
				return x.EnterpriseId == y.EnterpriseId;
			}

			/// <summary>
			/// gets the enterprise model hash code
			/// </summary>
			/// <param name="obj">model</param>
			/// <returns>hash code</returns>
			public int GetHashCode(Enterprise obj)
			{
				// The hash must come from the same id as Equals, or Distinct would not group
				// duplicates.
				return obj.EnterpriseId.GetHashCode();
			}
		}

		/// <summary>
		/// The practice comparer.
		/// </summary>
		private class PracticeComparer : IEqualityComparer<Practice>
		{
			/// <summary>
			/// Determines whether or not two <see cref="Practice"/> instances are equal.
			/// </summary>
			/// <param name="x">The source <see cref="Practice"/> instance.</param>
			/// <param name="y">The target <see cref="Practice"/> instance.</param>
			/// <returns><c>true</c> if they are equal; otherwise, <c>false</c>.</returns>
			public bool Equals(Practice x, Practice y)
			{
				// Two practices are equal when their ids match. The enterprise and name are
				// ignored.
				return x.PracticeId == y.PracticeId;
			}

			/// <summary>
			/// Gets the hash code of a <see cref="Practice"/> instance.
			/// </summary>
			/// <param name="obj">The <see cref="Practice"/> instance in the hash code is be computed.</param>
			/// <returns>The computed hash code.</returns>
			public int GetHashCode(Practice obj)
			{
				return obj.PracticeId.GetHashCode();
			}
		}
	}
}
