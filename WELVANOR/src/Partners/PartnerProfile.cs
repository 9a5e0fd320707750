/*
 * Maps the build-wide branch setting in PartnerProfileBranchIdentifier to a partner's light and
 * dark resource dictionaries. GetLightTheme and GetDarkTheme switch on the same static value, so
 * within one run they pick the same partner. Each call builds a new dictionary instance instead of
 * reusing one. ThemeManager.Init calls both once and keeps the results. A branch value with no
 * case stops with a MissingMemberException.
 */
using Xamarin.Forms;
using System;
using WELVANOR.Models;

namespace WELVANOR.Partners
{
	public class PartnerProfile
	{
		static PartnerProfile instance = null;
		/// <summary>
		/// Created on first access; every later caller gets the same instance.
		/// </summary>
		public static PartnerProfile I
		{
			get
			{
				if (instance == null)
				{
					instance = new PartnerProfile();
				}
				return instance;
			}
		}

		LightTheme_zalmenix LightTheme_zalmenix { get; set; }
		LightTheme_dorvimex LightTheme_dorvimex { get; set; }
		LightTheme_dalnotra LightTheme_dalnotra { get; set; }
		LightTheme_calveren LightTheme_calveren { get; set; }
		LightTheme_mivonix LightTheme_mivonix { get; set; }
		LightTheme_cylelor LightTheme_cylelor { get; set; }
		LightTheme_evreno LightTheme_evreno { get; set; }
		LightTheme_renlenia LightTheme_renlenia { get; set; }

		DarkTheme_zalmenix DarkTheme_zalmenix { get; set; }
		DarkTheme_dorvimex DarkTheme_dorvimex { get; set; }
		DarkTheme_dalnotra DarkTheme_dalnotra { get; set; }
		DarkTheme_calveren DarkTheme_calveren { get; set; }
		DarkTheme_mivonix DarkTheme_mivonix { get; set; }
		DarkTheme_cylelor DarkTheme_cylelor { get; set; }
		DarkTheme_evreno DarkTheme_evreno { get; set; }
		DarkTheme_renlenia DarkTheme_renlenia { get; set; }

		public ResourceDictionary GetLightTheme()
		{
			// The branch value is a static readonly field, so the choice is fixed for the life of
			// the process; for example master_mivonix yields LightTheme_mivonix.
			switch (PartnerProfileBranchIdentifier.BranchIdentifier)
			{
				// The plain master branch maps to the zalmenix dictionaries.
				case BranchIdentifier.master:
					return new LightTheme_zalmenix();
				case BranchIdentifier.master_dorvimex:
					return new LightTheme_dorvimex();
				case BranchIdentifier.master_mivonix:
					return new LightTheme_mivonix();
				case BranchIdentifier.master_cylelor:
					return new LightTheme_cylelor();
				case BranchIdentifier.master_evreno:
					return new LightTheme_evreno();
				case BranchIdentifier.master_renlenia:
					return new LightTheme_renlenia();
				case BranchIdentifier.master_dalnotra:
					return new LightTheme_dalnotra();
				case BranchIdentifier.master_calveren:
					return new LightTheme_calveren();
				// Any BranchIdentifier value not listed above ends here.
				default:
					throw new MissingMemberException("Fatal error, There should be a partner profile specified.");
			}
		}

		public ResourceDictionary GetDarkTheme()
		{
			// These cases must mirror GetLightTheme so that the light and dark dictionaries belong
			// to the same partner.
			switch (PartnerProfileBranchIdentifier.BranchIdentifier)
			{
				case BranchIdentifier.master:
					return new DarkTheme_zalmenix();
				case BranchIdentifier.master_dorvimex:
					return new DarkTheme_dorvimex();
				case BranchIdentifier.master_mivonix:
					return new DarkTheme_mivonix();
				case BranchIdentifier.master_cylelor:
					return new DarkTheme_cylelor();
				case BranchIdentifier.master_evreno:
					return new DarkTheme_evreno();
				case BranchIdentifier.master_renlenia:
					return new DarkTheme_renlenia();
				case BranchIdentifier.master_dalnotra:
					return new DarkTheme_dalnotra();
				case BranchIdentifier.master_calveren:
					return new DarkTheme_calveren();
				default:
					throw new MissingMemberException("Fatal error, There should be a partner profile specified.");
			}
		}
	}
}
